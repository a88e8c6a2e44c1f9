/*
 * Static tables pairing tablature fields with width breakpoints, one list for the tab library and
 * one for user-published tablature.
 */
using Renroza.ViewModels;
using ReactiveUI;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace Renroza.Views;

public static class MediaQueries
{
    public static List<(TablatureField Field, double BreakpointWidth)> TabLibrary = new List<(TablatureField, double)>
    {
        (TablatureField.Scale, 1100),
        (TablatureField.Difficulty, 850)
    };

    /// <summary>
    /// The field element is unnamed here, unlike TabLibrary, so callers reach it as Item1.
    /// </summary>
    public static List<(TablatureField, double Width)> UserPublishedTablature = new()
    {
        (TablatureField.Scale, 1020),
    };
}
