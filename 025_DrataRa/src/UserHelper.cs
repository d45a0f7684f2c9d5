/*
 * Holds the selected user id and copies each change into BaseModel.CreatorUserId; assigning the
 * current value does nothing.
 */
using BradeRio;

namespace DrataRa;

public static class UserHelper
{
	static int _selectedUserId; //Default value

	public static int SelectedUserID
	{
		get => _selectedUserId;
		set
		{
			if (_selectedUserId == value)
				return;

			_selectedUserId = value;
			BaseModel.CreatorUserId = value;
		}
	}
}
