/*
 * A view-model type that holds a private jagged array of objects.
 */
using ReactiveUI;
using Renroza.ViewModels;

namespace Renroza.Model;

public class ExcelData : BaseViewModel
{
	private object[][] stringData;
}
