using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Renroza.Services;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// The window that shows a DialogViewModel: its content (through the view locator) and its
/// buttons. OK closes with true unless the content reports an error; Cancel, Escape and the
/// close button close with false; Yes and No close with true and set Answer. Content that
/// changes its RequestClose property closes the dialog with true.
/// </summary>
public partial class DialogWindow : Window
{
    private readonly DialogViewModel? _viewModel;
    private INotifyPropertyChanged? _observedContent;

    public DialogWindow()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public DialogWindow(DialogViewModel viewModel) : this()
    {
        _viewModel = viewModel;
        DataContext = viewModel;

        if (viewModel.FillBehavior is { } fill)
        {
            if (fill.MaxWidth > 0) MaxWidth = fill.MaxWidth;
            if (fill.MaxHeight > 0) MaxHeight = fill.MaxHeight;
        }
        if (viewModel.MaximizeWindow)
        {
            SizeToContent = SizeToContent.Manual;
            CanResize = true;
            WindowState = WindowState.Maximized;
        }
        if (viewModel.HideCloseButton)
            SystemDecorations = SystemDecorations.BorderOnly;

        this.FindControl<Button>("OkButton")!.Click += (_, _) => Confirm();
        this.FindControl<Button>("CancelButton")!.Click += (_, _) => Close(false);
        this.FindControl<Button>("YesButton")!.Click += (_, _) => Answer("Yes");
        this.FindControl<Button>("NoButton")!.Click += (_, _) => Answer("No");
        this.FindControl<Button>("HelpButton")!.Click += (_, _) => UriService.LaunchUri(viewModel.HelpLink);

        KeyDown += OnKeyDown;
        Opened += (_, _) => KeepOnScreen();
        SizeChanged += (_, _) => KeepOnScreen();
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
        ObserveContent();
        Closed += (_, _) =>
        {
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            if (_observedContent != null)
                _observedContent.PropertyChanged -= Content_PropertyChanged;
        };
    }

    /// <summary>
    /// The dialog stays within the working area of its screen however its content grows: it is
    /// no larger than that area (the buttons keep their place at the bottom), and it moves back
    /// onto the area when it grows past an edge.
    /// </summary>
    private void KeepOnScreen()
    {
        if (WindowState != WindowState.Normal || Screens.ScreenFromWindow(this) is not { } screen)
            return;

        PixelRect area = screen.WorkingArea;
        Size frame = FrameSize ?? ClientSize;
        MaxWidth = Math.Min(MaxWidth, area.Width / screen.Scaling - (frame.Width - ClientSize.Width));
        MaxHeight = Math.Min(MaxHeight, area.Height / screen.Scaling - (frame.Height - ClientSize.Height));

        PixelSize size = PixelSize.FromSize(frame, screen.Scaling);
        var position = new PixelPoint(
            Math.Clamp(Position.X, area.X, Math.Max(area.X, area.Right - size.Width)),
            Math.Clamp(Position.Y, area.Y, Math.Max(area.Y, area.Bottom - size.Height)));
        if (position != Position)
            Position = position;
    }

    private void Confirm()
    {
        if (_viewModel!.Content?.HasError() == true)
            return;
        Close(true);
    }

    private void Answer(string answer)
    {
        _viewModel!.Answer = answer;
        Close(true);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape && _viewModel!.CloseOnEscape)
        {
            e.Handled = true;
            Close(false);
        }
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(DialogViewModel.Content))
            ObserveContent();
    }

    private void ObserveContent()
    {
        if (_observedContent != null)
            _observedContent.PropertyChanged -= Content_PropertyChanged;

        _observedContent = _viewModel!.Content as INotifyPropertyChanged;

        if (_observedContent != null)
            _observedContent.PropertyChanged += Content_PropertyChanged;
    }

    private void Content_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "RequestClose")
            Close(true);
    }
}
