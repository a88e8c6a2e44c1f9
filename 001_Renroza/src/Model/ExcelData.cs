using Notepan.Logic;
using ReactiveUI;

namespace Renroza.Model;

/// <summary>
/// View-model class; its only state is a jagged array of rows.
/// </summary>
public class ExcelData : ViewModelBase
{
	/// <summary>
	/// Each inner array is one row; entries are untyped objects.
	/// </summary>
	private object[][] stringData;
}
