using System;
using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace Renroza;

/// <summary>
/// Shows a view model with its view: Renroza.ViewModels.XViewModel with Renroza.Views.XView
/// (Renroza.ViewModels.X with Renroza.Views.XView).
/// </summary>
public class ViewLocator : IDataTemplate
{
    public Control? Build(object? data)
    {
        if (data is null)
            return null;

        var name = data.GetType().FullName!.Replace("Renroza.ViewModels.", "Renroza.Views.").Replace("ViewModel", "View");
        // Modules such as EditorModule_BundleManager have no "ViewModel" suffix: their view adds "View".
        if (!name.EndsWith("View"))
            name += "View";
        var type = Type.GetType(name);
        if (type != null)
            return (Control)Activator.CreateInstance(type)!;

        return new TextBlock { Text = "Not Found: " + name };
    }

    public bool Match(object? data) => data is ViewModels.BaseViewModel or ViewModels.IDialogContent;
}
