/*
 * Extends PatientList.SelectedItem with patient details: names, height, weight, birth date,
 * ethnicity and gender code. All are plain settable properties with no logic.
 */
using System;
using BradeRio;

namespace DrataRa.ViewModels
{
    public class WorklistSelectedItem : PatientList.SelectedItem
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public double Height { get; set; }

        public double Weight { get; set; }

        public DateTime DateOfBirth { get; set; }

        public EthnicCode Ethnicity { get; set; }

        public GenderCode GenderCode { get; set; }

        public WorklistSelectedItem()
        {
        }
    }
}
