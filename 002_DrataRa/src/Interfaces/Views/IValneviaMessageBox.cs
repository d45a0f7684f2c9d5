/*
 * Shows info, warning, error and auto-closing error messages, or a modal with two optional button
 * labels that returns the chosen result. Error messages accept an optional close callback.
 */
using DrataRa.Enums;
using System;

namespace DrataRa.Interfaces.Views
{
    public interface IValneviaMessageBox
    {
        void ShowInfoMessage(string message);
        void ShowWarningMessage(string text);
        ValneviaMessageBoxResult ShowModal(string text, string leftButtonText = null, string rightButtonText = null);
        void ShowErrorMessage(string message, Action onClose = null);
        void ShowAutoClosingErrorMessage(string message, Action onClose = null);
        bool IsShown();
        void Close();
    }
}
