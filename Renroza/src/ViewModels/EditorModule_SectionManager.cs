/*
 * Keeps a flat list of section and subsection entries that mirrors the labels on the tempo track's
 * bars, ordered by bar, with a bar's section ahead of its subsection. `BuildSectionsTree` rebuilds
 * the whole list. `OnSectionUpdated`, `OnBarsInserted` and `OnBarsRemoved` patch it in place after
 * edits, and they rely on that ordering to find where to insert. `UpdateSelection` marks the
 * entries covering the editor selection and publishes a `RequestScrollIntoView` range, unless
 * `SkipNextSrollEvent` has just been called. `Init` must run before the commands or `Editor` are
 * used.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Localization;

namespace Renroza.ViewModels;

public class EditorModule_SectionManager : TablatureEditorModule
{
    public ObservableCollection<BaseSectionViewModel> Sections
    {
        get => _sections;
        set => this.Set(ref _sections, value, "Sections");
    }

    /// <summary>
    /// `UpdateSelection` assigns a new instance for each request rather than changing the existing
    /// one.
    /// </summary>
    public SelectedSectionsRange RequestScrollIntoView
    {
        get => _requestScrollIntoView;
        set => this.Set(ref _requestScrollIntoView, value, "RequestScrollIntoView");
    }

    /// <summary>
    /// Changing this runs `ShowSubsectionsChanged` through the handler that `Init` registers.
    /// </summary>
    public bool ShowSubsections
    {
        get => _showSubsections;
        set => this.Set(ref _showSubsections, value, "ShowSubsections");
    }

    public ICommand GoToSectionCommand
    {
        get => _goToSectionCommand;
        protected set => this.Set(ref _goToSectionCommand, value, "GoToSectionCommand");
    }

    public ICommand EditSectionCommand
    {
        get => _editSectionCommand;
        protected set => this.Set(ref _editSectionCommand, value, "EditSectionCommand");
    }

    private ObservableCollection<BaseSectionViewModel> _sections = new ObservableCollection<BaseSectionViewModel>();

    private SelectedSectionsRange _requestScrollIntoView;

    private bool _showSubsections = true;

    private ICommand _goToSectionCommand;

    private ICommand _editSectionCommand;

    /// <summary>
    /// Only the constructor that takes a dialog manager sets this. `EditSectionAsync` uses it to
    /// show the edit dialog.
    /// </summary>
    private readonly IDialogManager _dialogManager;

    /// <summary>
    /// A one-shot flag: the next `UpdateSelection` clears it and skips its scroll request.
    /// </summary>
    private bool _skipNextScrollEvent;

    public EditorModule_SectionManager()
    {
    }

    public EditorModule_SectionManager(IDialogManager dialogManager)
    {
        _dialogManager = dialogManager;
    }

    public override void Init(TablatureEditorViewModel editor)
    {
        Editor = editor;
        GoToSectionCommand = new RelayCommand(GoToSection);
        EditSectionCommand = EditorCommand(EditSectionAsync);
        AddValueChangedHandler("ShowSubsections", ShowSubsectionsChanged);
    }

    /// <summary>
    /// Only subsections are hidden or shown. Sections keep whatever visibility they already have.
    /// </summary>
    private void ShowSubsectionsChanged()
    {
        foreach (BaseSectionViewModel section in Sections)
        {
            if (section.IsSubsection)
            {
                section.IsVisible = ShowSubsections;
            }
        }
    }

    /// <summary>
    /// Walks the list from last to first. An entry is selected if its bar lies in [FromBarIndex,
    /// ToBarIndex]. The first section found at or before FromBarIndex is also selected, since it
    /// encloses the selection start. A subsection at or before FromBarIndex is picked only if it
    /// comes before that section in the walk, which means it lies after the section in the list.
    /// Example: [A@0, A-1@0, A-2@4, B@8] with bars 5..6 selected gives A and A-2 selected, and a
    /// scroll range of indices 0..2.
    /// </summary>
    public void UpdateSelection()
    {
        if (Selection == null || Sections == null || Sections.Count == 0)
        {
            return;
        }
        bool flag = false;
        bool flag2 = false;
        BaseSectionViewModel baseSectionViewModel;
        for (int i = Sections.Count - 1; i >= 0; i--)
        {
            baseSectionViewModel = Sections[i];
            baseSectionViewModel.IsSelected = baseSectionViewModel.BarIndex >= Selection.FromBarIndex && baseSectionViewModel.BarIndex <= Selection.ToBarIndex;
            if (!flag && !baseSectionViewModel.IsSubsection && baseSectionViewModel.BarIndex <= Selection.FromBarIndex)
            {
                flag = true;
                baseSectionViewModel.IsSelected = true;
            }
            if (!flag && !flag2 && baseSectionViewModel.IsSubsection && baseSectionViewModel.BarIndex <= Selection.FromBarIndex)
            {
                flag2 = true;
                baseSectionViewModel.IsSelected = true;
            }
        }
        // The flag is checked only after the selection flags are updated, so a skipped call still
        // refreshes highlighting.
        if (_skipNextScrollEvent)
        {
            _skipNextScrollEvent = false;
            return;
        }
        BaseSectionViewModel baseSectionViewModel2 = Sections.FirstOrDefault((BaseSectionViewModel x) => x.IsSelected);
        if (baseSectionViewModel2 != null)
        {
            BaseSectionViewModel baseSectionViewModel3 = Sections.LastOrDefault((BaseSectionViewModel x) => x.IsSelected);
            RequestScrollIntoView = new SelectedSectionsRange
            {
                FromIndex = Sections.IndexOf(baseSectionViewModel2),
                ToIndex = ((baseSectionViewModel3 == null) ? Sections.IndexOf(baseSectionViewModel2) : Sections.IndexOf(baseSectionViewModel3))
            };
        }
    }

    public void SkipNextSrollEvent()
    {
        _skipNextScrollEvent = true;
    }

    /// <summary>
    /// Values that are not section entries are ignored. The section's bar is mapped to the first
    /// subdivision of that bar in `SelectedTrack`. While playing, this only seeks playback and
    /// leaves the selection alone. Otherwise it selects that subdivision, keeps the current note
    /// index, and sets the skip flag so the list isn't scrolled back by its own click.
    /// </summary>
    private void GoToSection(object parameter)
    {
        if (parameter is BaseSectionViewModel baseSectionViewModel)
        {
            int firstSubdivisionIndex = SelectedTrack.Bars[baseSectionViewModel.BarIndex].FirstSubdivisionIndex;
            if (Editor.IsPlaying)
            {
                Editor.Playback.PlaybackSeek(firstSubdivisionIndex);
                return;
            }
            SkipNextSrollEvent();
            Editor.SelectInCurrentTrack(firstSubdivisionIndex, SelectedNoteIndex, ScrollBehavior.ViewportStart, ScrollBehavior.Default);
        }
    }

    /// <summary>
    /// Does nothing when read-only. The dialog is prefilled from the tempo bar at
    /// `SelectedBarIndex`, with null labels shown as empty strings. On confirm, both values are
    /// trimmed (null becomes empty) and applied to the whole current `Selection` through the
    /// editor's edition `TryExecuteAsync`.
    /// </summary>
    public async Task EditSectionAsync()
    {
        if (!IsReadOnly)
        {
            TempoBar tempoBar = TempoTrack.Bars[SelectedBarIndex];
            EditSectionViewModel editSectionViewModel = new EditSectionViewModel(tempoBar?.Section ?? string.Empty, tempoBar?.Subsection ?? string.Empty);
            DialogViewModel dialog = new DialogViewModel
            {
                Content = editSectionViewModel,
                Title = Renroza.Localization.Editor.Section_Title_Edit
            };
            if (await _dialogManager.ShowAsync(dialog))
            {
                string trimmedSection = editSectionViewModel.Section?.Trim() ?? string.Empty;
                string trimmedSubsection = editSectionViewModel.Subsection?.Trim() ?? string.Empty;
                EditSectionCommand editSectionCommand = new EditSectionCommand
                {
                    Selection = Selection,
                    NewSection = trimmedSection,
                    NewSubsection = trimmedSubsection
                };
                await Editor.Edition.TryExecuteAsync(editSectionCommand);
            }
        }
    }

    /// <summary>
    /// Counts top-level sections only. Subsections are excluded.
    /// </summary>
    public int GetSectionsCount()
    {
        return Sections.Count((BaseSectionViewModel s) => !s.IsSubsection);
    }

    /// <summary>
    /// For each bar, the section entry is added before the subsection entry, which sets the order
    /// the incremental updates depend on. Empty or whitespace-only labels produce no entry.
    /// </summary>
    public void BuildSectionsTree()
    {
        Sections.Clear();
        foreach (TempoBar bar in TempoTrack.Bars)
        {
            if (!string.IsNullOrEmpty(bar.Section) && !string.IsNullOrWhiteSpace(bar.Section))
            {
                Sections.Add(new SectionViewModel(this, bar.Index, bar.Section));
            }
            if (!string.IsNullOrEmpty(bar.Subsection) && !string.IsNullOrWhiteSpace(bar.Subsection))
            {
                Sections.Add(new SubsectionViewModel(this, bar.Index, bar.Subsection));
            }
        }
        // Reapplies selection flags and requests a scroll, because the cleared list loses them.
        UpdateSelection();
    }

    /// <summary>
    /// Removes the entries at `barIndex` while scanning back from the end, and stops at the first
    /// earlier bar. `num` is the slot just after that bar, or 0 if none. The subsection is inserted
    /// at `num` first, then the section at the same slot, so the section ends up first. Example:
    /// [A@0, A-1@0, B@8] updated at bar 8 with "C" and "C-1" becomes [A, A-1, C, C-1].
    /// </summary>
    public void OnSectionUpdated(int barIndex)
    {
        TempoBar tempoBar = TempoTrack.Bars[barIndex];
        int num = 0;
        for (int num2 = Sections.Count - 1; num2 >= 0; num2--)
        {
            BaseSectionViewModel baseSectionViewModel = Sections[num2];
            if (baseSectionViewModel.BarIndex <= barIndex)
            {
                if (baseSectionViewModel.BarIndex == barIndex)
                {
                    Sections.RemoveAt(num2);
                    continue;
                }
                num = num2 + 1;
                break;
            }
        }
        if (!string.IsNullOrEmpty(tempoBar.Subsection) && !string.IsNullOrWhiteSpace(tempoBar.Subsection))
        {
            Sections.Insert(num, new SubsectionViewModel(this, tempoBar.Index, tempoBar.Subsection));
        }
        if (!string.IsNullOrEmpty(tempoBar.Section) && !string.IsNullOrWhiteSpace(tempoBar.Section))
        {
            Sections.Insert(num, new SectionViewModel(this, tempoBar.Index, tempoBar.Section));
        }
    }

    /// <summary>
    /// Expects `TempoTrack.Bars` to already hold the new bars at insertedAt..insertedAt+count-1.
    /// Entries at or after insertedAt are shifted by count, and `num` marks the slot before the
    /// first shifted one. Example: insertedAt 4 with count 2 moves an entry at bar 8 to bar 10, and
    /// the labels of bars 4 and 5 are inserted ahead of it. A count of 0 adds nothing.
    /// </summary>
    public void OnBarsInserted(int insertedAt, int count)
    {
        int num = 0;
        for (int num2 = Sections.Count - 1; num2 >= 0; num2--)
        {
            if (Sections[num2].BarIndex >= insertedAt)
            {
                Sections[num2].BarIndex += count;
                continue;
            }
            num = num2 + 1;
            break;
        }
        for (int i = insertedAt; i <= insertedAt + count - 1; i++)
        {
            TempoBar tempoBar = TempoTrack.Bars[i];
            if (!string.IsNullOrEmpty(tempoBar.Section) && !string.IsNullOrWhiteSpace(tempoBar.Section))
            {
                Sections.Insert(num, new SectionViewModel(this, tempoBar.Index, tempoBar.Section));
                num++;
            }
            if (!string.IsNullOrEmpty(tempoBar.Subsection) && !string.IsNullOrWhiteSpace(tempoBar.Subsection))
            {
                Sections.Insert(num, new SubsectionViewModel(this, tempoBar.Index, tempoBar.Subsection));
                num++;
            }
        }
    }

    /// <summary>
    /// The bounds are inclusive. Example: removing bars 3..5 drops the entries on those bars and
    /// moves an entry at bar 8 to bar 5. Iterating backwards keeps `RemoveAt` from shifting entries
    /// not yet visited.
    /// </summary>
    public void OnBarsRemoved(int from, int to)
    {
        int num = to - from + 1;
        for (int num2 = Sections.Count - 1; num2 >= 0; num2--)
        {
            int barIndex = Sections[num2].BarIndex;
            if (barIndex >= from && barIndex <= to)
            {
                Sections.RemoveAt(num2);
            }
            else if (barIndex > to)
            {
                Sections[num2].BarIndex -= num;
            }
        }
    }
}
