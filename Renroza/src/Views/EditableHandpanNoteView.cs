/*
 * A ComboBox whose template holds a search TextBox that is given focus when the popup opens, the
 * item list changes or the selection changes. A selection the user makes is pushed into an
 * EditableHandpanNoteViewModel, and a flag stops that push while the control restores the view
 * model's own selection. Pointer releases outside the popup either reload the view model's items
 * or, for a ding tone field, are marked handled. A release on the already selected sample plays
 * its note.
 */
using System;
using Renroza.ViewModels;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Renroza.Services;

namespace Renroza.Views;

public class EditableHandpanNoteView : ComboBox
{
    private TextBox? _searchTb;
    private Popup? _popup;
    /// <summary>
    /// True only while OnPointerReleased writes the view model's selection back into SelectedItem,
    /// so that OnPropertyChanged does not echo the value into SetSelectedItem.
    /// </summary>
    private bool _ignoreSelectedItemCallback;

    static EditableHandpanNoteView()
    {
        SelectedItemProperty.Changed.AddClassHandler<EditableHandpanNoteView>((x, e) => x.OnSelectedItemChanged(e));
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);


        // NameScope.Get throws if the template has no part with the given name, so a custom
        // template must keep both PopupSearchText and PART_Popup.
        _searchTb = e.NameScope.Get<TextBox>("PopupSearchText");

        _popup = e.NameScope.Get<Popup>("PART_Popup");
        _popup.Opened += Popup_Opened;
        Items.CollectionChanged += (s, a) =>
        {
            FocusTextBox();
        };
    }

    private void OnSelectedItemChanged(AvaloniaPropertyChangedEventArgs e)
    {
        FocusTextBox();
    }

    private void Popup_Opened(object? sender, EventArgs e)
    {
        FocusTextBox();
    }

    private void FocusTextBox()
    {
        // IsEffectivelyVisible also checks ancestors, so a box that is hidden itself, or sits
        // under a hidden ancestor, is not focused.
        if (_searchTb != null && _searchTb.IsEffectivelyVisible)
        {
            _searchTb.Focus();
        }
    }

   
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // A Space key press never reaches ComboBox's own key handling.
            if (e.Key == Key.Space)
                return;
            base.OnKeyDown(e);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == SelectedItemProperty)
            {
                if (_ignoreSelectedItemCallback) return;

                // A null SelectedItem is not forwarded to the view model.
                if (SelectedItem is not null &&
                    DataContext is EditableHandpanNoteViewModel vm)
                {
                    vm.SetSelectedItem(SelectedItem);
                }
            }
        }

        protected override void OnPointerReleased(PointerReleasedEventArgs e)
        {
            if (!e.Handled)
            {
                // If _popup is null, the comparison evaluates null == false, which is false, so
                // the release takes the inside-popup branch.
                if (_popup?.IsInsidePopup((Visual)e.Source!) == false)
                {
                    //want to open
                    var vm = DataContext as EditableHandpanNoteViewModel;
                    // For a ding tone field the release is marked handled before
                    // base.OnPointerReleased runs.
                    if (vm.IsDingTonefield())
                    {
                       e.Handled = true;
                    }
                    else
                    {
                        // The items are reloaded first, and then the view model's selection is
                        // reapplied with the flag set.
                        vm.LoadItems(true);

                        //reset the selected item
                        _ignoreSelectedItemCallback = true;
                        SelectedItem = vm.GetSelectedItem();
                        _ignoreSelectedItemCallback = false;

                    }
                }
                else //click occurred inside _popup
                {
                    //otherwise the selection in the items source (SelectedItem) will not be changed when you start the first time with this control
                    if (e.Source is Control ctrl)
                    {
                        if (ctrl.DataContext is NoteSampleViewModel sample)
                        {
                            //check whether item is currently selected (we don't want the dropdown to be opened)
                            if (DataContext is EditableHandpanNoteViewModel vm &&
                                vm.NoteSample is not null &&
                                vm.NoteSample.Equals(sample))
                            {
                                // Only a release on the sample equal to vm.NoteSample plays the
                                // note; a release on any other sample goes on to
                                // base.OnPointerReleased without a call here.
                                vm.PlayNote();
                            }
                        }
                    }
                }
            }

            base.OnPointerReleased(e);
        }
    
}
