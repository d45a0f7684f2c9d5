/*
 * Common contract that the BG, BP and Spiro tests extend: patient, user, time, device, image file
 * and comment, with SaveTest to persist it.
 */
namespace ELLERA
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface ITest
    {
        string Comment { get; set; }

        DateTime DateTime { get; set; }

        TestType TestType { get; set; }

        IPatient Patient { get; set; }

        IUser User { get; set; }

        string Device { get; set; }

        string ImageFile { get; set; }

        bool SaveTest();
    }
}
