/*
 * Callback contract: receives each raised event with its optional payload object.
 */
namespace DrataRa;

public interface IApplicationEventResponder<TEvent> where TEvent : struct, Enum
{
	void OnEventChanged(TEvent appEvent, object parameter);
}
