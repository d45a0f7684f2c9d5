/*
 * Supplies the four pre and post FVC and FEV1 quality-grade strings for a spirometry session,
 * showing "-" for any grade that is absent or hidden. The constructor picks one source: either the
 * grade fields stored in SpirometryDetails or the ArtiQ quality-control JSON held on the session.
 * CancelCommand dismisses the view by popping the popup through PopupUtility.
 */
using BradeRio;
using DrataRa.Helper.Utilities;
using DrataRa.Services;
using IxvaNia.Models.V5;

namespace DrataRa.ViewModels.Elements;

internal class QualityGradeViewModel : DesertViewModel<SessionSpiro>
{
    private string qualityControlFVCPre;

    private string qualityControlFVCPost;

    private string qualityControlFEV1Pre;

    private string qualityControlFEV1Post;

    /// <summary>
    /// A new SimpleCommand is built on each read of this property.
    /// </summary>
    public SimpleCommand CancelCommand => new SimpleCommand(CloseWindow);

    public string QualityControlFVCPre
    {
        get
        {
            return qualityControlFVCPre;
        }
        set
        {
            ChangeProperty(ref qualityControlFVCPre, value, "QualityControlFVCPre");
        }
    }

    public string QualityControlFVCPost
    {
        get
        {
            return qualityControlFVCPost;
        }
        set
        {
            ChangeProperty(ref qualityControlFVCPost, value, "QualityControlFVCPost");
        }
    }

    public string QualityControlFEV1Pre
    {
        get
        {
            return qualityControlFEV1Pre;
        }
        set
        {
            ChangeProperty(ref qualityControlFEV1Pre, value, "QualityControlFEV1Pre");
        }
    }

    public string QualityControlFEV1Post
    {
        get
        {
            return qualityControlFEV1Post;
        }
        set
        {
            ChangeProperty(ref qualityControlFEV1Post, value, "QualityControlFEV1Post");
        }
    }

    /// <summary>
    /// showArtiQQcg selects the ArtiQ JSON as the source; by default the stored grade fields are
    /// used.
    /// </summary>
    public QualityGradeViewModel(SessionSpiro session, bool showArtiQQcg = false)
        : base(session)
    {
        if (showArtiQQcg)
        {
            InitArtiQFields();
        }
        else
        {
            InitFields();
        }
    }

    private void InitFields()
    {
        bool isPre = base.Model.IsPre(TrialTypeCode.FVC);
        bool isPost = base.Model.IsPost(TrialTypeCode.FVC);
        SpirometryDetails spirometryDetails = base.Model.SpirometryDetails;
        // For any grade version other than ATS_2021, only the two Pre properties are filled, from
        // the ATS2005 pre and post grades. The method then returns, leaving both Post properties
        // null.
        if (spirometryDetails.QualityControlGradeVersion != QualityControlGradeVersion.ATS_2021)
        {
            QualityControlFVCPre = ((spirometryDetails.ATS2005QualityControlGradePRE != 0 && isPre) ? spirometryDetails.ATS2005QualityControlGradePRE.ToCustomString() : "-");
            QualityControlFEV1Pre = ((spirometryDetails.ATS2005QualityControlGradePOST != 0 && isPost) ? spirometryDetails.ATS2005QualityControlGradePOST.ToCustomString() : "-");
            return;
        }
        // Returns the enum name of the grade, or "-" when the code is 0 or hide is true.
        string GetGrade(QualityControlGradeCode qualityCode, bool hide)
        {
            if (!(qualityCode == 0 | hide))
            {
                return qualityCode.ToString();
            }
            return "-";
        }

        // Pre grades are hidden when IsPre reports no pre FVC results, and post grades when IsPost
        // reports none, so a pre-only session shows "-" for both Post values.
        QualityControlFVCPre = GetGrade(spirometryDetails.FvcQualityControlGrade, !isPre);
        QualityControlFEV1Pre = GetGrade(spirometryDetails.Fev1QualityControlGrade, !isPre);
        QualityControlFVCPost = GetGrade(spirometryDetails.FvcQualityControlGradePOST, !isPost);
        QualityControlFEV1Post = GetGrade(spirometryDetails.Fev1QualityControlGradePOST, !isPost);
    }

    private void InitArtiQFields()
    {
        // The pre and post JSON are deserialized separately. A null response, a missing
        // SessionResult or a null grade yields "-" for that one value only.
        var artiQPre = HttpClientUtility.DeserializeResponse<ArtiQ01QCGResponse>(base.Model.ArtiQPreQcgJson);
        QualityControlFVCPre = artiQPre?.SessionResult?.FvcGrade ?? "-";
        QualityControlFEV1Pre = artiQPre?.SessionResult?.Fev1Grade ?? "-";

        var artiQPost = HttpClientUtility.DeserializeResponse<ArtiQ01QCGResponse>(base.Model.ArtiQPostQcgJson);
        QualityControlFVCPost = artiQPost?.SessionResult?.FvcGrade ?? "-";
        QualityControlFEV1Post = artiQPost?.SessionResult?.Fev1Grade ?? "-";
    }
    /// <summary>
    /// Dismisses the view by popping the current popup.
    /// </summary>
    private void CloseWindow()
    {
        PopupUtility.PopPopup();
    }
}
