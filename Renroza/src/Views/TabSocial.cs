using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;

namespace Renroza.Views;

/// <summary>
/// The likes and downloads of a published tablature (its DataContext, a
/// PublishedTablatureViewModel) in a library row or card. The heart is solid once the user liked
/// the tab; clicking it runs the host's like command for that tab.
/// </summary>
public class TabSocial : StackPanel
{
    public TabSocial()
    {
        Orientation = Orientation.Horizontal;
        Spacing = 16;
        VerticalAlignment = VerticalAlignment.Center;

        var likeIcon = Icon("heart");
        likeIcon.BindClass("solidicon", new Binding("LikedByMe"), null!);
        var like = new Button { Content = Counter(likeIcon, "Likes") };
        like.Classes.Add("clickableText");
        like.Bind(Button.CommandProperty, new Binding("Host.LikeTablatureCommand"));
        like.Bind(Button.CommandParameterProperty, new Binding());
        Children.Add(like);

        Children.Add(Counter(Icon("download"), "Downloads"));
    }

    private static TextBlock Icon(string glyph)
    {
        var icon = new TextBlock { Text = glyph, VerticalAlignment = VerticalAlignment.Center };
        icon.Classes.Add("icon");
        return icon;
    }

    private static StackPanel Counter(TextBlock icon, string countPath)
    {
        var count = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        count.Bind(TextBlock.TextProperty, new Binding(countPath) { Converter = Converters.ThousandsSeparator });
        return new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6, Children = { icon, count } };
    }
}
