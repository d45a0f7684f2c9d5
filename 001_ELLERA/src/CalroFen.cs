/*
 * Declares the COM contract a host uses to start a test for a user and patient and read its state,
 * plus a dispatch-only event interface that signals new and completed tests.
 */
namespace ELLERA
{
    using System;
    using System.Runtime.InteropServices;
    
    [ComVisible(true), Guid("B81554CB-F236-4B3A-B771-591E63CC4AF6"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ICalroFenEvents
    {
        [DispId(1)]
        void eOnNewTest();

        [DispId(2)]
        void eOnTestComplete();
    }

    [ComVisible(true), Guid("4649E078-68FD-4612-B61C-EA0FDC54CCD0")]
    public interface ICalroFen
    {
        [DispId(1)]
        IUser CurrentUser { get; }

        [DispId(2)]
        IPatient SelectedPatient { get; }

        [DispId(3)]
        ITest CurrentTest { get; }

        [DispId(6)]
        void NewTest(int userId, int patientId, int tType);

        [DispId(7)]
        bool TestComplete { get; }
    }
}
