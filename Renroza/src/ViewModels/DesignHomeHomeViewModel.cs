/*
 * Design-time home page type that adds nothing to HomeHomeViewModel.
 */
namespace Renroza.ViewModels;

public class DesignHomeHomeViewModel : HomeHomeViewModel
{
}
