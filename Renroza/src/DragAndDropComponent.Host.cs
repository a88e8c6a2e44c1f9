using Avalonia.Input;

namespace Renroza;

public partial class DragAndDropComponent {

	/// <summary>
	/// The element whose pointer and drag events the component listens to; its data context is the
	/// IDragDropHost that decides what may be dragged and dropped.
	/// </summary>
	private readonly InputElement _host;
}
