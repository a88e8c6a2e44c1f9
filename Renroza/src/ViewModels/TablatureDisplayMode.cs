/*
 * The four layouts in which a tablature can be displayed.
 */
using Renroza.Services;
using Renroza.Services.Playback;

namespace Renroza.ViewModels;

public enum TablatureDisplayMode { Flexible, Page, Horizontal, GuitarHero }
