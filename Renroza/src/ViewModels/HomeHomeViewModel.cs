/*
 * Home page type with no behavior beyond the HomePageViewModel defaults.
 */
namespace Renroza.ViewModels;

public class HomeHomeViewModel : HomePageViewModel
{
}
