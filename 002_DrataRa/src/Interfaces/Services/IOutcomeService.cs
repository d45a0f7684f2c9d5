/*
 * Shows outcome messages by kind: success, attention, failure and cancelled. Each takes a caption
 * and message, with an optional sub-message. The general Show takes an explicit OutcomeType, and
 * firmware updates take raw file bytes.
 */
using DrataRa.ViewModels;

namespace DrataRa.Interfaces.Services;

public interface IOutcomeService
{
    void ShowSuccess(string _caption, string _message);

    void ShowSuccess(string _caption, string _message, string _subMessage);

    void ShowAttention(string _caption, string _message);

    void ShowAttention(string _caption, string _message, string _subMessage);

    void ShowFailure(string _caption, string _message);

    void ShowFailure(string _caption, string _message, string _subMessage);

    void ShowCancelled(string _caption, string _message);

    void ShowCancelled(string _caption, string _message, string _subMessage);

    void ShowFirmwareUpdate(byte[] file);

    void Show(string _caption, string _message, OutcomeType _type);

    void Show(string _caption, string _message, string _subMessage, OutcomeType _type);
}
