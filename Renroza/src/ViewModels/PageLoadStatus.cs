/*
 * Page loading states, with no internet kept separate from other errors.
 */
namespace Renroza.ViewModels;

public enum PageLoadStatus { Loaded, Loading, Error, NoInternet }
