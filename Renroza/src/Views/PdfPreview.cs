using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Skia;
using Renroza.ViewModels;

namespace Renroza.Views;

/// <summary>
/// Live preview of the PDF export: the pages of the preview track, drawn by PDFRenderer through
/// ExportPdfViewModel at its zoom. It measures again when the view model flips InvalidateMeasure
/// and draws again when it flips InvalidateVisual.
/// </summary>
public class PdfPreview : Control
{
    private ExportPdfViewModel? _viewModel;

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (_viewModel != null)
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;

        _viewModel = DataContext as ExportPdfViewModel;

        if (_viewModel != null)
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;

        InvalidateMeasure();
        InvalidateVisual();
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(ExportPdfViewModel.InvalidateMeasure):
                InvalidateMeasure();
                break;
            case nameof(ExportPdfViewModel.InvalidateVisual):
                InvalidateVisual();
                break;
        }
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        if (_viewModel?.PreviewTrack?.Track == null)
            return default;

        var size = _viewModel.Measure();
        return new Size(size.Width * _viewModel.Zoom, size.Height * _viewModel.Zoom);
    }

    public override void Render(DrawingContext context)
    {
        if (_viewModel?.PreviewTrack?.Track == null)
            return;

        context.Custom(new PreviewDrawOperation(new Rect(Bounds.Size), _viewModel));
    }

    private sealed class PreviewDrawOperation(Rect bounds, ExportPdfViewModel viewModel) : ICustomDrawOperation
    {
        public Rect Bounds { get; } = bounds;

        public bool HitTest(Point p) => Bounds.Contains(p);

        public bool Equals(ICustomDrawOperation? other) => false;

        public void Render(ImmediateDrawingContext context)
        {
            var leaseFeature = context.TryGetFeature<ISkiaSharpApiLeaseFeature>();
            if (leaseFeature == null)
                return;

            using var lease = leaseFeature.Lease();
            var canvas = lease.SkCanvas;
            canvas.Save();
            // The renderer clears its background: only this control's area may be touched.
            canvas.ClipRect(new SkiaSharp.SKRect(0, 0, (float)Bounds.Width, (float)Bounds.Height));
            canvas.Scale(viewModel.Zoom);
            // Every page is drawn: the viewport passed is the whole preview, in page units.
            viewModel.DrawPreview(canvas, 0, (float)(Bounds.Height / viewModel.Zoom));
            canvas.Restore();
        }

        public void Dispose()
        {
        }
    }
}
