/*
 * Banner colors, with None first so it is the default value.
 */
namespace Renroza.Views;

public enum BannerColor { None, Blue, Orange, Red, Green, Beige, LightBeige }
