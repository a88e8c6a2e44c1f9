using System;
using System.ComponentModel;
using System.Windows.Input;
using Avalonia.Data.Core;
using Avalonia.Styling;
using Renroza.Core;
using Renroza.ViewModels;

namespace CompiledAvaloniaXaml
{
    /// <summary>
    /// (XamlIlHelpers, through the alias in XamlIlContext.cs.) The property descriptions the compiled bindings and setters of this assembly read, one per
    /// property, made once. Each data accessor serves the template noted beside it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class XamlIlPropertyHelpers
    {
        private static IPropertyInfo Get<TSource, TValue>(string name, Func<TSource, TValue> get, Action<TSource, TValue>? set = null)
            => new ClrPropertyInfo(name,
                o => get((TSource)o!),
                set == null ? null : (o, v) => set((TSource)o!, (TValue)v!),
                typeof(TValue));

        // Setter.Value: the target of every StaticResource and binding given to a style setter.
        private static IPropertyInfo? _setterValue;
        public static IPropertyInfo squ() => _setterValue ??= Get<Setter, object?>(nameof(Setter.Value), s => s.Value, (s, v) => s.Value = v);
        public static IPropertyInfo SetterValuePropertyInfo() => squ();
        public static IPropertyInfo SetterValueProperty() => squ();

        // Bundle styles: menu items of a "bundle" flyout and the items of a "bundle" tree.
        private static IPropertyInfo? _header, _isEnabled, _command, _isExpanded;
        public static IPropertyInfo HeaderPropertyInfo() => _header ??= Get<MenuItemViewModel, string>(nameof(MenuItemViewModel.Header), x => x.Header);
        public static IPropertyInfo IsEnabledPropertyInfo() => _isEnabled ??= Get<MenuItemViewModel, bool>(nameof(MenuItemViewModel.IsEnabled), x => x.IsEnabled);
        public static IPropertyInfo CommandPropertyInfo() => _command ??= Get<MenuItemViewModel, ICommand?>(nameof(MenuItemViewModel.Command), x => x.Command);
        public static IPropertyInfo IsExpandedPropertyInfo() => _isExpanded ??= Get<BundleItemViewModel, bool>(nameof(BundleItemViewModel.IsExpanded), x => x.IsExpanded, (x, v) => x.IsExpanded = v);

        // Side-menu check box theme (XamlClosure_1): the checked state of a side-menu entry.
        private static IPropertyInfo? _sqx;
        public static IPropertyInfo sqx() => _sqx ??= Get<SideMenuItem, bool>(nameof(SideMenuItem.IsSelected), x => x.IsSelected, (x, v) => x.IsSelected = v);

        // Trash row (XamlClosure_49): a deleted file and the host that restores or deletes it.
        private static IPropertyInfo? _tvp, _tvv, _tvy, _twb, _twe, _twh, _twk, _twn, _twq, _twt;
        public static IPropertyInfo tvp() => _tvp ??= Get<DeletedItemViewModel, bool>(nameof(DeletedItemViewModel.IsSelected), x => x.IsSelected, (x, v) => x.IsSelected = v);
        public static IPropertyInfo tvv() => _tvv ??= Get<DeletedItemViewModel, string>(nameof(DeletedItemViewModel.Name), x => x.Name);
        public static IPropertyInfo tvy() => _tvy ??= Get<DeletedItemViewModel, string>(nameof(DeletedItemViewModel.FolderName), x => x.FolderName);
        public static IPropertyInfo twb() => _twb ??= Get<DeletedItemViewModel, string>(nameof(DeletedItemViewModel.ScaleShort), x => x.ScaleShort);
        public static IPropertyInfo twe() => _twe ??= Get<DeletedItemViewModel, bool>(nameof(DeletedItemViewModel.ShowScaleTooltip), x => x.ShowScaleTooltip);
        public static IPropertyInfo twh() => _twh ??= Get<DeletedItemViewModel, string>(nameof(DeletedItemViewModel.Scale), x => x.Scale);
        public static IPropertyInfo twk() => _twk ??= Get<DeletedItemViewModel, DateTime>(nameof(DeletedItemViewModel.DeletedAt), x => x.DeletedAt);
        public static IPropertyInfo twn() => _twn ??= Get<DeletedItemViewModel, IDeletedItemHost>(nameof(DeletedItemViewModel.Host), x => x.Host);
        public static IPropertyInfo twq() => _twq ??= Get<IDeletedItemHost, ICommand>(nameof(IDeletedItemHost.RestoreItemCommand), x => x.RestoreItemCommand);
        public static IPropertyInfo twt() => _twt ??= Get<IDeletedItemHost, ICommand>(nameof(IDeletedItemHost.DeleteItemCommand), x => x.DeleteItemCommand);

        // Folder header (XamlClosure_50): a folder and the actions of the page that lists it.
        private static IPropertyInfo? _txc, _txf, _txi, _txl, _txo, _txr, _txu, _txx, _tya;
        public static IPropertyInfo txc() => _txc ??= Get<FolderViewModel, string>(nameof(FolderViewModel.Icon), x => x.Icon);
        public static IPropertyInfo txf() => _txf ??= Get<FolderViewModel, bool>(nameof(FolderViewModel.IsPinned), x => x.IsPinned);
        public static IPropertyInfo txi() => _txi ??= Get<FolderViewModel, int>(nameof(FolderViewModel.TablaturesCount), x => x.TablaturesCount);
        public static IPropertyInfo txl() => _txl ??= Get<FolderViewModel, IFolderActions>(nameof(FolderViewModel.Host), x => x.Host);
        public static IPropertyInfo txo() => _txo ??= Get<IFolderActions, bool>(nameof(IFolderActions.ShowFolderActions), x => x.ShowFolderActions);
        public static IPropertyInfo txr() => _txr ??= Get<FolderViewModel, ICommand>(nameof(FolderViewModel.RenameCommand), x => x.RenameCommand);
        public static IPropertyInfo txu() => _txu ??= Get<IFolderActions, ICommand>(nameof(IFolderActions.DuplicateFolderCommand), x => x.DuplicateFolderCommand);
        public static IPropertyInfo txx() => _txx ??= Get<IFolderActions, ICommand>(nameof(IFolderActions.PinFolderCommand), x => x.PinFolderCommand);
        public static IPropertyInfo tya() => _tya ??= Get<IFolderActions, ICommand>(nameof(IFolderActions.DeleteFolderCommand), x => x.DeleteFolderCommand);

        // Pricing-plan radio item (ComboBoxTemplate.TemplateBuilder): one premium plan.
        private static IPropertyInfo? _uhc, _uig, _uhr, _uhi, _uhl, _uhf;
        public static IPropertyInfo uhc() => _uhc ??= Get<PricingPlanViewModel, string>(nameof(PricingPlanViewModel.Name), x => x.Name);
        public static IPropertyInfo uig() => _uig ??= Get<PricingPlanViewModel, string>(nameof(PricingPlanViewModel.Description), x => x.Description);
        public static IPropertyInfo uhr() => _uhr ??= Get<PricingPlanViewModel, bool>(nameof(PricingPlanViewModel.IsCurrentPlan), x => x.IsCurrentPlan);
        public static IPropertyInfo uhi() => _uhi ??= Get<PricingPlanViewModel, string>(nameof(PricingPlanViewModel.Price), x => x.Price);
        public static IPropertyInfo uhl() => _uhl ??= Get<PricingPlanViewModel, string>(nameof(PricingPlanViewModel.Interval), x => x.Interval);
        public static IPropertyInfo uhf() => _uhf ??= Get<PricingPlanViewModel, string>(nameof(PricingPlanViewModel.PriceBeforeDiscount), x => x.PriceBeforeDiscount);

        // Tab-library card (XamlClosure_104): a published tablature and the page that hosts it.
        private static IPropertyInfo? _vpw, _vqc, _vqf, _vqi, _vpz, _vqr, _vql, _vqo, _vqx, _vqu;
        public static IPropertyInfo vpw() => _vpw ??= Get<PublishedTablatureViewModel, string>(nameof(PublishedTablatureViewModel.Title), x => x.Title);
        public static IPropertyInfo vqc() => _vqc ??= Get<PublishedTablatureViewModel, IPublishedTablatureHost>(nameof(PublishedTablatureViewModel.Host), x => x.Host);
        public static IPropertyInfo vqf() => _vqf ??= Get<IPublishedTablatureHost, ICommand>(nameof(IPublishedTablatureHost.ArtistClickedCommand), x => x.ArtistClickedCommand);
        public static IPropertyInfo vqi() => _vqi ??= Get<PublishedTablatureViewModel, string>(nameof(PublishedTablatureViewModel.Artist), x => x.Artist);
        public static IPropertyInfo vpz() => _vpz ??= Get<PublishedTablatureViewModel, bool>(nameof(PublishedTablatureViewModel.IsFree), x => x.IsFree);
        public static IPropertyInfo vqr() => _vqr ??= Get<PublishedTablatureViewModel, Difficulty>(nameof(PublishedTablatureViewModel.Difficulty), x => x.Difficulty);
        public static IPropertyInfo vql() => _vql ??= Get<PublishedTablatureViewModel, string>(nameof(PublishedTablatureViewModel.ScaleShort), x => x.ScaleShort);
        public static IPropertyInfo vqo() => _vqo ??= Get<PublishedTablatureViewModel, int>(nameof(PublishedTablatureViewModel.TranspositionResult), x => x.TranspositionResult);
        public static IPropertyInfo vqx() => _vqx ??= Get<IPublishedTablatureHost, ICommand>(nameof(IPublishedTablatureHost.AuthorClickedCommand), x => x.AuthorClickedCommand);
        public static IPropertyInfo vqu() => _vqu ??= Get<PublishedTablatureViewModel, string>(nameof(PublishedTablatureViewModel.Author), x => x.Author);
    }
}
