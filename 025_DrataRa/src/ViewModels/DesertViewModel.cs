using BradeRio;
using DrataRa.Enums;

namespace DrataRa.ViewModels;

public abstract class DesertViewModel<TModel> : DesertViewModel
	where TModel : BaseModel
{
	protected DesertViewModel(TModel model, params DesertEvent[] subscribedEvents) : base(subscribedEvents) => Model = model;
	public TModel Model { get; }
}
