/*
 * Opens a tab when the pointer is released on a tab entry inside the title panel, and listens only
 * while the control is loaded. The handler walks up the visual tree from the event source to find
 * the tagged Grid. It then calls that pointer's host with the tab id and the current share of the
 * TabsContainer from the application's service provider.
 */
using Microsoft.Extensions.DependencyInjection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Renroza.Core.Tab;

namespace Renroza.Views;

public partial class TabGrid
{
    #region Statics

    public static readonly StyledProperty<Tab?> TabProperty = AvaloniaProperty.Register<TabGrid, Tab?>(nameof(Tab));

    #endregion


    #region Constructor

    public TabGrid()
    {
        InitializeComponent();
        // Attaching on Loaded and detaching on Unloaded keeps exactly one handler on titlePanel
        // per load. A detached control then holds no subscription to it.
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    #endregion


    #region Methods

    void OnLoaded(object? sender, RoutedEventArgs e) => titlePanel.PointerReleased += OnPointerReleased;
    void OnUnloaded(object? sender, RoutedEventArgs e) => titlePanel.PointerReleased -= OnPointerReleased;
    void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        // Only releases whose source is, or lies within, a Grid tagged with a TabsHost.TabPointer open a tab;
        // releases elsewhere in the title panel are ignored.
        for (var v = e.Source as Visual; v != null; v = v.GetVisualParent())
        {
            // The Tag carries both the host and the id, so the row needs no other link back to its
            // owning TabsHost.
            if (v is Grid { Tag: TabsHost.TabPointer tabPointer })
            {
                tabPointer.Host.OpenTab(tabPointer.Id, Program.Services.GetRequiredService<TabsContainer>().CurrentShare);
                return;
            }
            // Stopping at titlePanel means a tagged Grid that lies above the panel, such as an
            // enclosing row, is never matched.
            if (v == titlePanel) return;
        }
    }

    #endregion
}
