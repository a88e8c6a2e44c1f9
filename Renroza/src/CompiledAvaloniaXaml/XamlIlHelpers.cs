/*
 * Builds and caches the property descriptions that compiled bindings use to read, and sometimes
 * write, view-model and style-setter members without reflection. Each public accessor lazily
 * creates one ClrPropertyInfo through Get on its first call, stores it in its own static field
 * with ??=, and returns that same instance on every later call. Most descriptions are read-only.
 * Only Setter.Value, BundleItemViewModel.IsExpanded, SideMenuItem.IsSelected and
 * DeletedItemViewModel.IsSelected carry a setter. Several accessors form two-step paths: a view
 * model's Host is read first, and the next accessor takes that host interface as its source.
 */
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
        /// <summary>
        /// Wraps typed delegates as untyped ones: the getter casts the incoming object to TSource,
        /// and the setter also casts the value to TValue. A source of another type therefore fails
        /// with InvalidCastException, and a null value given to a bool or int property fails at the
        /// unboxing cast. Leaving set null makes the description read-only, and typeof(TValue) is
        /// what the property reports as its type; for example, Get&lt;Setter, object?&gt; reports
        /// object.
        /// </summary>
        private static IPropertyInfo Get<TSource, TValue>(string name, Func<TSource, TValue> get, Action<TSource, TValue>? set = null)
            => new ClrPropertyInfo(name,
                o => get((TSource)o!),
                set == null ? null : (o, v) => set((TSource)o!, (TValue)v!),
                typeof(TValue));

        // Setter.Value: the target of every StaticResource and binding given to a style setter.
        private static IPropertyInfo? _setterValue;
        /// <summary>
        /// Writable and typed object, so any resource or binding result, including null, can be
        /// assigned through it without a value cast failing.
        /// </summary>
        public static IPropertyInfo SetterValuePropertyInfo() => _setterValue ??= Get<Setter, object?>(nameof(Setter.Value), s => s.Value, (s, v) => s.Value = v);

        // Bundle styles: menu items of a "bundle" flyout and the items of a "bundle" tree.
        private static IPropertyInfo? _header, _isEnabled, _command, _isExpanded;
        /// <summary>
        /// Header, IsEnabled and Command are passed no setter, so a menu item can only read them
        /// from its MenuItemViewModel and never push a change back.
        /// </summary>
        public static IPropertyInfo HeaderPropertyInfo() => _header ??= Get<MenuItemViewModel, string>(nameof(MenuItemViewModel.Header), x => x.Header);
        public static IPropertyInfo IsEnabledPropertyInfo() => _isEnabled ??= Get<MenuItemViewModel, bool>(nameof(MenuItemViewModel.IsEnabled), x => x.IsEnabled);
        /// <summary>
        /// Reported type is ICommand?, so a menu item with no command is a valid null value rather
        /// than a cast failure.
        /// </summary>
        public static IPropertyInfo CommandPropertyInfo() => _command ??= Get<MenuItemViewModel, ICommand?>(nameof(MenuItemViewModel.Command), x => x.Command);
        /// <summary>
        /// Carries a setter so a tree item's expand state flows back into BundleItemViewModel; the
        /// value cast to bool means a null from the view side fails here.
        /// </summary>
        public static IPropertyInfo IsExpandedPropertyInfo() => _isExpanded ??= Get<BundleItemViewModel, bool>(nameof(BundleItemViewModel.IsExpanded), x => x.IsExpanded, (x, v) => x.IsExpanded = v);

        // Side-menu check box theme (XamlClosure_1): the checked state of a side-menu entry.
        private static IPropertyInfo? _sideMenuItemIsSelected;
        /// <summary>
        /// Two-way like IsExpanded: the check box writes its checked state back into
        /// SideMenuItem.IsSelected.
        /// </summary>
        public static IPropertyInfo SideMenuItemIsSelectedPropertyInfo() => _sideMenuItemIsSelected ??= Get<SideMenuItem, bool>(nameof(SideMenuItem.IsSelected), x => x.IsSelected, (x, v) => x.IsSelected = v);

        // Trash row (XamlClosure_49): a deleted file and the host that restores or deletes it.
        private static IPropertyInfo? _deletedItemIsSelected, _deletedItemName, _deletedItemFolderName, _deletedItemScaleShort, _deletedItemShowScaleTooltip, _deletedItemScale, _deletedItemDeletedAt, _deletedItemHost, _deletedItemHostRestoreItemCommand, _deletedItemHostDeleteItemCommand;
        /// <summary>
        /// The only writable description of the trash row; name, folder, scale, date and host are
        /// display-only.
        /// </summary>
        public static IPropertyInfo DeletedItemIsSelectedPropertyInfo() => _deletedItemIsSelected ??= Get<DeletedItemViewModel, bool>(nameof(DeletedItemViewModel.IsSelected), x => x.IsSelected, (x, v) => x.IsSelected = v);
        public static IPropertyInfo DeletedItemNamePropertyInfo() => _deletedItemName ??= Get<DeletedItemViewModel, string>(nameof(DeletedItemViewModel.Name), x => x.Name);
        public static IPropertyInfo DeletedItemFolderNamePropertyInfo() => _deletedItemFolderName ??= Get<DeletedItemViewModel, string>(nameof(DeletedItemViewModel.FolderName), x => x.FolderName);
        public static IPropertyInfo DeletedItemScaleShortPropertyInfo() => _deletedItemScaleShort ??= Get<DeletedItemViewModel, string>(nameof(DeletedItemViewModel.ScaleShort), x => x.ScaleShort);
        public static IPropertyInfo DeletedItemShowScaleTooltipPropertyInfo() => _deletedItemShowScaleTooltip ??= Get<DeletedItemViewModel, bool>(nameof(DeletedItemViewModel.ShowScaleTooltip), x => x.ShowScaleTooltip);
        public static IPropertyInfo DeletedItemScalePropertyInfo() => _deletedItemScale ??= Get<DeletedItemViewModel, string>(nameof(DeletedItemViewModel.Scale), x => x.Scale);
        /// <summary>
        /// Reported as DateTime, so the value reaches the binding boxed and unformatted; any text
        /// formatting is done by the template, not here.
        /// </summary>
        public static IPropertyInfo DeletedItemDeletedAtPropertyInfo() => _deletedItemDeletedAt ??= Get<DeletedItemViewModel, DateTime>(nameof(DeletedItemViewModel.DeletedAt), x => x.DeletedAt);
        /// <summary>
        /// First step of the row's command paths: it yields the IDeletedItemHost, and the two
        /// accessors below take that host, not the DeletedItemViewModel, as their source.
        /// </summary>
        public static IPropertyInfo DeletedItemHostPropertyInfo() => _deletedItemHost ??= Get<DeletedItemViewModel, IDeletedItemHost>(nameof(DeletedItemViewModel.Host), x => x.Host);
        /// <summary>
        /// Source type is IDeletedItemHost, so this must be applied to the object returned by
        /// DeletedItemHostPropertyInfo; given the row view model itself, the cast fails.
        /// </summary>
        public static IPropertyInfo DeletedItemHostRestoreItemCommandPropertyInfo() => _deletedItemHostRestoreItemCommand ??= Get<IDeletedItemHost, ICommand>(nameof(IDeletedItemHost.RestoreItemCommand), x => x.RestoreItemCommand);
        public static IPropertyInfo DeletedItemHostDeleteItemCommandPropertyInfo() => _deletedItemHostDeleteItemCommand ??= Get<IDeletedItemHost, ICommand>(nameof(IDeletedItemHost.DeleteItemCommand), x => x.DeleteItemCommand);

        // Folder header (XamlClosure_50): a folder and the actions of the page that lists it.
        private static IPropertyInfo? _folderIcon, _folderIsPinned, _folderTablaturesCount, _folderHost, _folderActionsShowFolderActions, _folderRenameCommand, _folderActionsDuplicateFolderCommand, _folderActionsPinFolderCommand, _folderActionsDeleteFolderCommand;
        /// <summary>
        /// Every folder-header description is read-only: the header displays folder state and
        /// invokes commands but writes nothing back.
        /// </summary>
        public static IPropertyInfo FolderIconPropertyInfo() => _folderIcon ??= Get<FolderViewModel, string>(nameof(FolderViewModel.Icon), x => x.Icon);
        public static IPropertyInfo FolderIsPinnedPropertyInfo() => _folderIsPinned ??= Get<FolderViewModel, bool>(nameof(FolderViewModel.IsPinned), x => x.IsPinned);
        /// <summary>
        /// Reported as int, so the count reaches the binding boxed as an int.
        /// </summary>
        public static IPropertyInfo FolderTablaturesCountPropertyInfo() => _folderTablaturesCount ??= Get<FolderViewModel, int>(nameof(FolderViewModel.TablaturesCount), x => x.TablaturesCount);
        /// <summary>
        /// Yields the IFolderActions of the listing page; the show-actions flag and the duplicate,
        /// pin and delete commands are then read from it.
        /// </summary>
        public static IPropertyInfo FolderHostPropertyInfo() => _folderHost ??= Get<FolderViewModel, IFolderActions>(nameof(FolderViewModel.Host), x => x.Host);
        public static IPropertyInfo FolderActionsShowFolderActionsPropertyInfo() => _folderActionsShowFolderActions ??= Get<IFolderActions, bool>(nameof(IFolderActions.ShowFolderActions), x => x.ShowFolderActions);
        /// <summary>
        /// Unlike duplicate, pin and delete, the rename command is read straight from the
        /// FolderViewModel, so its path has one step and no Host.
        /// </summary>
        public static IPropertyInfo FolderRenameCommandPropertyInfo() => _folderRenameCommand ??= Get<FolderViewModel, ICommand>(nameof(FolderViewModel.RenameCommand), x => x.RenameCommand);
        public static IPropertyInfo FolderActionsDuplicateFolderCommandPropertyInfo() => _folderActionsDuplicateFolderCommand ??= Get<IFolderActions, ICommand>(nameof(IFolderActions.DuplicateFolderCommand), x => x.DuplicateFolderCommand);
        public static IPropertyInfo FolderActionsPinFolderCommandPropertyInfo() => _folderActionsPinFolderCommand ??= Get<IFolderActions, ICommand>(nameof(IFolderActions.PinFolderCommand), x => x.PinFolderCommand);
        public static IPropertyInfo FolderActionsDeleteFolderCommandPropertyInfo() => _folderActionsDeleteFolderCommand ??= Get<IFolderActions, ICommand>(nameof(IFolderActions.DeleteFolderCommand), x => x.DeleteFolderCommand);

        // Pricing-plan radio item (PricingPlanTemplates.TemplateBuilder): one premium plan.
        private static IPropertyInfo? _pricingPlanName, _pricingPlanDescription, _pricingPlanIsCurrentPlan, _pricingPlanPrice, _pricingPlanInterval, _pricingPlanPriceBeforeDiscount;
        /// <summary>
        /// All six plan descriptions are read-only strings except IsCurrentPlan; price, interval
        /// and the pre-discount price arrive as text, so no number formatting happens at this
        /// layer.
        /// </summary>
        public static IPropertyInfo PricingPlanNamePropertyInfo() => _pricingPlanName ??= Get<PricingPlanViewModel, string>(nameof(PricingPlanViewModel.Name), x => x.Name);
        public static IPropertyInfo PricingPlanDescriptionPropertyInfo() => _pricingPlanDescription ??= Get<PricingPlanViewModel, string>(nameof(PricingPlanViewModel.Description), x => x.Description);
        public static IPropertyInfo PricingPlanIsCurrentPlanPropertyInfo() => _pricingPlanIsCurrentPlan ??= Get<PricingPlanViewModel, bool>(nameof(PricingPlanViewModel.IsCurrentPlan), x => x.IsCurrentPlan);
        public static IPropertyInfo PricingPlanPricePropertyInfo() => _pricingPlanPrice ??= Get<PricingPlanViewModel, string>(nameof(PricingPlanViewModel.Price), x => x.Price);
        public static IPropertyInfo PricingPlanIntervalPropertyInfo() => _pricingPlanInterval ??= Get<PricingPlanViewModel, string>(nameof(PricingPlanViewModel.Interval), x => x.Interval);
        public static IPropertyInfo PricingPlanPriceBeforeDiscountPropertyInfo() => _pricingPlanPriceBeforeDiscount ??= Get<PricingPlanViewModel, string>(nameof(PricingPlanViewModel.PriceBeforeDiscount), x => x.PriceBeforeDiscount);

        // Tab-library card (XamlClosure_104): a published tablature and the page that hosts it.
        private static IPropertyInfo? _publishedTablatureTitle, _publishedTablatureHost, _publishedTablatureHostArtistClickedCommand, _publishedTablatureArtist, _publishedTablatureIsFree, _publishedTablatureDifficulty, _publishedTablatureScaleShort, _publishedTablatureTranspositionResult, _publishedTablatureHostAuthorClickedCommand, _publishedTablatureAuthor;
        public static IPropertyInfo PublishedTablatureTitlePropertyInfo() => _publishedTablatureTitle ??= Get<PublishedTablatureViewModel, string>(nameof(PublishedTablatureViewModel.Title), x => x.Title);
        /// <summary>
        /// Yields the IPublishedTablatureHost; the artist-click and author-click commands are read
        /// from it in a second step, while title, artist and author come from the card's own view
        /// model.
        /// </summary>
        public static IPropertyInfo PublishedTablatureHostPropertyInfo() => _publishedTablatureHost ??= Get<PublishedTablatureViewModel, IPublishedTablatureHost>(nameof(PublishedTablatureViewModel.Host), x => x.Host);
        /// <summary>
        /// Source is IPublishedTablatureHost, so it only applies to the object from
        /// PublishedTablatureHostPropertyInfo.
        /// </summary>
        public static IPropertyInfo PublishedTablatureHostArtistClickedCommandPropertyInfo() => _publishedTablatureHostArtistClickedCommand ??= Get<IPublishedTablatureHost, ICommand>(nameof(IPublishedTablatureHost.ArtistClickedCommand), x => x.ArtistClickedCommand);
        public static IPropertyInfo PublishedTablatureArtistPropertyInfo() => _publishedTablatureArtist ??= Get<PublishedTablatureViewModel, string>(nameof(PublishedTablatureViewModel.Artist), x => x.Artist);
        public static IPropertyInfo PublishedTablatureIsFreePropertyInfo() => _publishedTablatureIsFree ??= Get<PublishedTablatureViewModel, bool>(nameof(PublishedTablatureViewModel.IsFree), x => x.IsFree);
        /// <summary>
        /// Reported type is the Difficulty enum, so the value reaches the binding boxed as that
        /// enum and is not converted to text here.
        /// </summary>
        public static IPropertyInfo PublishedTablatureDifficultyPropertyInfo() => _publishedTablatureDifficulty ??= Get<PublishedTablatureViewModel, Difficulty>(nameof(PublishedTablatureViewModel.Difficulty), x => x.Difficulty);
        public static IPropertyInfo PublishedTablatureScaleShortPropertyInfo() => _publishedTablatureScaleShort ??= Get<PublishedTablatureViewModel, string>(nameof(PublishedTablatureViewModel.ScaleShort), x => x.ScaleShort);
        /// <summary>
        /// Reported as int; the number is passed through unchanged for the template to present.
        /// </summary>
        public static IPropertyInfo PublishedTablatureTranspositionResultPropertyInfo() => _publishedTablatureTranspositionResult ??= Get<PublishedTablatureViewModel, int>(nameof(PublishedTablatureViewModel.TranspositionResult), x => x.TranspositionResult);
        /// <summary>
        /// Second step of the author path, read from the host like the artist command.
        /// </summary>
        public static IPropertyInfo PublishedTablatureHostAuthorClickedCommandPropertyInfo() => _publishedTablatureHostAuthorClickedCommand ??= Get<IPublishedTablatureHost, ICommand>(nameof(IPublishedTablatureHost.AuthorClickedCommand), x => x.AuthorClickedCommand);
        public static IPropertyInfo PublishedTablatureAuthorPropertyInfo() => _publishedTablatureAuthor ??= Get<PublishedTablatureViewModel, string>(nameof(PublishedTablatureViewModel.Author), x => x.Author);
    }
}
