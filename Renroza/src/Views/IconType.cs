/*
 * Icon styles: light, regular, solid and brand.
 */
namespace Renroza.Views;

public enum IconType { Light, Regular, Solid, Brand, }
