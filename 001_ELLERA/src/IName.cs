namespace ELLERA
{
    using System.Runtime.InteropServices;
    using CalroFen.Data;

    [ComVisible(true)]
    public interface IName
    {
        string Title { get; set; }

        string First { get; set; }

        string Middle { get; set; }

        string Last { get; set; }

        string FullName { get; }
    }
}
