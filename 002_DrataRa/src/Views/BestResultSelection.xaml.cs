namespace DrataRa.Views
{
    /// <summary>
    /// Classe représentant l'affichage sélectif d'un résultat comme meilleur.
    /// </summary>
    public partial class BestResultSelection : DesertUserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BestResultSelection"/> class.
        /// </summary>
        public BestResultSelection()
        {
            this.InitializeComponent();
        }
    }
}
