/*
 * Converts between the stored models of bundles, tablatures, tracks, notes and handpans and the
 * view models the editor works on, with extension methods for both directions. Bundles recurse
 * through their tree of sections and files, and each rebuilt view item is given its parent. A
 * tablature splits into a tempo track of bars and tempo variations plus its tracks. A track is
 * flattened into per-beat rows, split markers, notes and annotations, and rebuilding applies these
 * in a set order: bars, then splits, then a subdivision refresh, then notes and annotations placed
 * by index.
 */
using Renroza.Core;
using Renroza.Core.Handpans;
using Renroza.Services.Handpan;
using System.Collections.Generic;
using System.Linq;

namespace Renroza.ViewModels;

public static class MVVMConverter
{
    /// <summary>
    /// Each top-level item goes through the item overload below, which recurses into child sections
    /// and turns tablature items into file models.
    /// </summary>
    public static BundleModel ToModel(this BundleViewModel viewModel)
    {
        return new BundleModel()
        {
            Author = viewModel.Author,
            Name = viewModel.Name,
            Items = viewModel.Items.Select(x => x.ToModel()).ToList()
        };
    }

    public static BundleViewModel ToViewModel(this BundleModel model)
    {
        // The bundle view model is created before its items so it can be passed as the parent of
        // each top-level item; when the model has no items, the view model keeps whatever Items
        // its constructor gave it.
        BundleViewModel course = new BundleViewModel(model.Author, model.Name);

        if (model.Items != null)
        {
            var items = model.Items.Select(x => x.ToViewModel(course));
            course.Items = new System.Collections.ObjectModel.ObservableCollection<BundleItemViewModel>(items);
        }

        return course;
    }

    public static BundleSectionModel ToModel(this BundleItemViewModel viewModel)
    {
        // Tablature items are tested first because they are also item view models and would
        // otherwise be saved as plain sections; the file model stores the name, the converted
        // tablature, the link and the id, but no child items.
        if (viewModel is BundleTablatureViewModel file)
        {
            return new BundleFileModel(file.Name, file.Tablature.ToModel(), file.Link, file.Id);
        }

        BundleSectionModel sectionModel = new BundleSectionModel()
        {
            Name = viewModel.Name,
            ItemType = viewModel.ItemType
        };
        // A null Items list on the view model leaves the section model's Items at its initial
        // value instead of an empty list.
        if (viewModel.Items != null)
        {
            sectionModel.Items = viewModel.Items.Select(x => x.ToModel()).ToList();
        }

        return sectionModel;
    }

    public static BundleItemViewModel ToViewModel(this BundleSectionModel model, BundleItemViewModel parent)
    {
        BundleItemViewModel item;
        // File models are recognised first, since they are returned wherever a section model is
        // expected; they become tablature view models with the same name, id and link.
        if (model is BundleFileModel file)
        {
            item = new BundleTablatureViewModel(file.Name, file.Tablature.ToViewModel(), parent, file.Id, link: file.Link);
        }
        else
        {
            // A plain section model whose item type is Section becomes a section view model with the
            // flag false; any other type gets true.
            if (model.ItemType == BundleItemType.Section)
            {
                item = new BundleSectionViewModel(model.Name, false, parent);
            }
            else
            {
                item = new BundleSectionViewModel(model.Name, true, parent);
            }
        }

        // The item is built before its children so that each child receives it as parent, giving a
        // tree where every rebuilt node points back to the node above it.
        if (model.Items != null)
        {
            var items = model.Items.Select(x => x.ToViewModel(item));
            item.Items = new System.Collections.ObjectModel.ObservableCollection<BundleItemViewModel>(items);
        }

        return item;
    }

    public static TablatureViewModel Clone(this TablatureViewModel vm)
    {
        // Copying works by round-tripping through the model: the tablature is saved to a
        // TablatureModel and a new view model is built from it.
        TablatureModel tablatureModel = vm.ToModel();
        TablatureViewModel tablature = tablatureModel.ToViewModel();

        return tablature;
    }

    public static TablatureModel ToModel(this TablatureViewModel viewModel)
    {
        // Bar layout and tempo changes are read from the tempo track, so bars are stored once per
        // tablature; each track stores only its per-beat subdivision counts.
        List<BarModel> barModels = viewModel.TempoTrack.Bars.Select(x => x.ToModel()).ToList();
        List<TempoVariationModel> tempoVariationModels = viewModel.TempoTrack.GetTempoVariationModels();
        List<TrackModel> trackModels = viewModel.Tracks.Select(x => x.ToModel()).ToList();

        return new TablatureModel()
        {
            Name = viewModel.Name.Name,
            Artist = viewModel.Artist.Name,
            Infos = viewModel.Comment,
            Bars = barModels,
            TempoVariations = tempoVariationModels,
            Tracks = trackModels
        };
    }

    public static TablatureViewModel ToViewModel(this TablatureModel model)
    {
        // The tempo track is initialised before the tracks, and each track receives the bar list
        // to size itself; SetTrackNumber runs only after the Tracks collection has been replaced.
        TablatureViewModel viewModel = new TablatureViewModel(model.Name, model.Artist);
        viewModel.Comment = model.Infos;

        viewModel.TempoTrack.Initialize(model.Bars, model.TempoVariations);

        var trackViewModels = model.Tracks.Select(x => x.ToViewModel(model.Bars, viewModel)).ToList();
        viewModel.Tracks = new System.Collections.ObjectModel.ObservableCollection<TrackViewModel>(trackViewModels);
        viewModel.SetTrackNumber();

        return viewModel;
    }

    public static TempoVariationModel ToModel(this TempoVariation variation)
    {
        return new TempoVariationModel(variation.BarIndex, variation.BeatIndex, variation.Tempo, variation.FinalTempo, variation.Duration);
    }

    public static TempoVariation ToTempoVariation(this TempoVariationModel variation)
    {
        return new(variation.BarIndex, variation.BeatIndex, variation.Tempo, variation.FinalTempo, variation.Duration);
    }

    public static TempoBar ToTempoBar(this BarModel bar)
    {
        // The stored byte count of beats widens to int here; the reverse conversion casts back to
        // byte, so a bar with 256 beats would be saved as 0.
        return new((int)bar.NumberOfBeats, bar.IsLineBreak, bar.Section, bar.Subsection);
    }

    public static BarModel ToModel(this TempoBar bar)
    {
        // Null section and subsection names are saved as empty strings, so a round trip turns null
        // into "".
        return new BarModel()
        {
            NumberOfBeats = (byte)bar.Count,
            IsLineBreak = bar.LineBreak,
            Section = bar.Section ?? "",
            Subsection = bar.Subsection ?? ""
        };
    }

    public static TrackModel ToModel(this TrackViewModel trackViewModel)
    {
        // Beat rows are emitted bar by bar and beat by beat; ToViewModel depends on this order
        // because it reads rows grouped by ascending BarIndex. For example, bars of 2 and 3 beats
        // give five rows with BarIndex 0, 0, 1, 1, 1.
        List<BeatModel> beats = new List<BeatModel>();
        foreach (Bar bar in trackViewModel.Bars)
        {
            foreach (Beat beat in bar.Children)
            {
                beats.Add(new BeatModel()
                {
                    BarIndex = (short)bar.BarIndex,
                    BeatIndex = (byte)beat.BeatIndex,
                    NumberOfSubdivision = (byte)beat.Count,
                });
            }
        }

        // Only subdivisions marked as split are recorded, each located by bar, beat and
        // subdivision index; all others are rebuilt with their default state.
        List<SplitSubdivisionModel> splitSubdivisions = new List<SplitSubdivisionModel>();
        foreach (var subdivision in trackViewModel.AllBeatSubdivisions())
        {
            if (subdivision.IsSplit)
            {
                splitSubdivisions.Add(new SplitSubdivisionModel()
                {
                    BarIndex = (short)subdivision.Beat.BarIndex,
                    BeatIndex = (byte)subdivision.Beat.BeatIndex,
                    BeatSubdivisionIndex = (byte)subdivision.BeatSubdivisionIndex,
                });
            }
        }

        var notes = new List<NoteModel>();
        var annotations = new List<AnnotationModel>();
        foreach (SplitSubdivision subdivision in trackViewModel.Subdivisions)
        {
			// Each subdivision column holds four note slots. A slot with a played note is saved in
			// full. A slot with only a background colour or a desired note is saved in the reduced
			// form. Empty slots produce no row.
			for (int i = 0; i < 4; i++)
			{
				TablatureNote note = subdivision[i];

				if (note.HasNote())
				{
					notes.Add(note.ToModel(saveOnlyBackgroundAndDesiredNote: false));
				}
				else if (note.Background != RenrozaColor.None || note.HasDesiredNote())
				{
                    notes.Add(note.ToModel(saveOnlyBackgroundAndDesiredNote: true));
                }
			}
			// Annotations that are null, empty or whitespace only are not saved; others are keyed
			// by the column's index.
			if (!string.IsNullOrEmpty(subdivision.Annotation) && !string.IsNullOrWhiteSpace(subdivision.Annotation))
            {
                annotations.Add(new AnnotationModel()
                {
                    ColumnIndex = (short)subdivision.Index,
                    Text = subdivision.Annotation
                });
            }
        }

        TrackHandpan handpan = trackViewModel.Instrument.ToTrackHandpan();

        return new TrackModel()
        {
            Name = trackViewModel.Name.Name,
            Volume = (byte)trackViewModel.Volume,
            InstrumentRotation = trackViewModel.InstrumentRotation,
            Notes = notes,
            SplitSubdivisions = splitSubdivisions,
            Annotations = annotations,
            Beats = beats,
            HandpanModel = handpan
        };
    }

    /// <summary>
    /// One index walks model.Beats once. For each bar position it consumes the consecutive rows
    /// whose BarIndex equals that position. With rows 0, 0, 1, 1, 1 and three bars, bar 0 gets two
    /// beats, bar 1 gets three, and bar 2 gets an empty list. The number of bars always comes from
    /// the bar list, not from the rows.
    /// </summary>
    public static TrackViewModel ToViewModel(this TrackModel model, List<BarModel> bars, TablatureViewModel tablature)
    {
        TrackViewModel track = new TrackViewModel(tablature, model.Name);
        track.Volume = model.Volume;
        track.InstrumentRotation = model.InstrumentRotation;
        HandpanViewModel handpan = model.HandpanModel.ToViewModel();
        track.Instrument = handpan;

        int index = 0;
        for (int barIndex = 0; barIndex < bars.Count; barIndex++)
        {
            List<int> subdivisions = new List<int>();
            while (index < model.Beats.Count && model.Beats[index].BarIndex == barIndex)
            {
                subdivisions.Add(model.Beats[index].NumberOfSubdivision);
                index++;
            }

            track.Bars.Add(new Bar(track, subdivisions));
        }

        foreach (var splitSubdivisionModel in model.SplitSubdivisions)
        {
            // Split markers are applied only after every bar exists; the null-conditional call
            // skips any position for which the indexer returns null.
            track[splitSubdivisionModel.BarIndex, splitSubdivisionModel.BeatIndex, splitSubdivisionModel.BeatSubdivisionIndex]?.Update(2);
        }

        // The subdivision refresh comes after bars and splits are in place and before any note or
        // annotation is placed by index into Subdivisions.
        track.UpdateSubdivisions(0);

        foreach (var noteModel in model.Notes)
        {
            // Notes whose subdivision index lies past the rebuilt list are dropped; the slot index
            // is used as stored.
            if (noteModel.SubdivisionIndex < track.Subdivisions.Count)
            {
                track.Subdivisions[noteModel.SubdivisionIndex][noteModel.NoteIndex].FromModel(noteModel);
            }
        }

        foreach (var annotation in model.Annotations)
        {
            // Like notes, annotations whose column index falls past the rebuilt list are dropped.
            if (annotation.ColumnIndex < track.Subdivisions.Count)
            {
                track.Subdivisions[(int)annotation.ColumnIndex].Annotation = annotation.Text;
            }
        }

        return track;
    }

	public static NoteModel ToModel(this TablatureNote note, bool saveOnlyBackgroundAndDesiredNote)
	{
		// The desired note defaults to note 0 and octave 0 when the note has none, and it is kept
		// even in the reduced form.
		NoteModel model = new NoteModel()
		{
			SubdivisionIndex = (short)note.SubdivisionIndex,
			NoteIndex = (byte)note.NoteIndex,
			Background = (byte)note.Background,

            SaveOnlyBackground = saveOnlyBackgroundAndDesiredNote,
            DesiredNote_Note = 0,
            DesiredNote_Octave = 0,
        };

        var desiredNote = note.DesiredNote;
        if (desiredNote is not null)
        {
            model.DesiredNote_Note = (byte)desiredNote.Note;
            model.DesiredNote_Octave = (byte)desiredNote.Octave;
        }

        // In the reduced form the method returns here, so note, nuance, effect and the grace-note
        // and finger-roll flags keep their default values.
        if (saveOnlyBackgroundAndDesiredNote) return model;

		model.Note = (byte)note.Note;
		model.NuanceLevel = (byte)note.Velocity;
		model.Effect = (byte)note.Effect;
		model.IsGraceNote = note.IsGraceNote;
		model.IsFingerRoll = note.IsFingerRoll;

		return model;
	}

    public static TrackHandpan ToTrackHandpan(this HandpanViewModel viewModel)
    {
        TrackHandpan handpan = new TrackHandpan();

        handpan.Name = viewModel.Name;
        handpan.UseCustomNumbering = viewModel.UseCustomNumbering;
        handpan.IsFirstNoteCentered = viewModel.IsFirstNoteCentered;
        handpan.MutantNotesLayoutId = viewModel.MutantNotesLayoutId;
        // Every handpan note is converted with the note overload below, in the view model's order.
        handpan.Notes = viewModel.Notes.Select(x => x.ToModel()).ToList();

        return handpan;
    }

    public static HandpanNote ToModel(this InteractiveHandpanNoteViewModel viewModel)
    {
        HandpanNote handpanNote = new HandpanNote()
        {
            HandpanPart = viewModel.HandpanPart,
            CustomNotation = viewModel.CustomNotation,
            X = viewModel.X,
            Y = viewModel.Y,
            Width = viewModel.Width,
            Height = viewModel.Height,
            Rotation = viewModel.Rotation,
        };

        // Without a sample, the note's name, octave and ding-pitch flag keep their defaults, while
        // its placement and notation are still saved.
        if (viewModel.NoteSample is not null)
        {
            handpanNote.NoteName = viewModel.NoteSample.Note;
            handpanNote.Octave = viewModel.NoteSample.Octave;
            handpanNote.IsDingPitch = viewModel.NoteSample.IsDingPitch;
        }

        return handpanNote;
    }

    public static HandpanViewModel ToViewModel(this TrackHandpan handpan)
    {
        return new HandpanViewModel()
        {
            Name = handpan.Name,
            IsFirstNoteCentered = handpan.IsFirstNoteCentered,
            MutantNotesLayoutId = handpan.MutantNotesLayoutId,
            UseCustomNumbering = handpan.UseCustomNumbering,
            Notes = GetNormalizedNotesViewModel(handpan),
        };
    }

    public static HandpanViewModel ToViewModel(this ClientUserHandpan handpan)
    {
        return new HandpanViewModel()
        {
            Name = handpan.Name,
            IsFirstNoteCentered = handpan.IsFirstNoteCentered,
            MutantNotesLayoutId = handpan.MutantNotesLayoutId,
            UseCustomNumbering = handpan.UseCustomNumbering,
            Notes = GetNormalizedNotesViewModel(handpan),
        };
    }

    public static HandpanViewModel ToViewModel(this CatalogHandpan handpan)
    {
        // Catalog handpans always get UseCustomNumbering set to false, unlike the stored track and
        // user handpans, which copy it.
        return new HandpanViewModel()
        {
            Name = handpan.Name,
            IsFirstNoteCentered = handpan.IsFirstNoteCentered,
            MutantNotesLayoutId = handpan.MutantNotesLayoutId,
            UseCustomNumbering = false,
            Notes = GetNormalizedNotesViewModel(handpan),
        };
    }

    public static List<InteractiveHandpanNoteViewModel> GetNormalizedNotesViewModel(this Handpan handpan)
    {
        // All three handpan conversions above build their notes here: the generator's normalised
        // notes are each wrapped in an interactive note view model.
        return HandpanNotesGenerator.GetNormalizedNotes(handpan).Select(n => new InteractiveHandpanNoteViewModel(n)).ToList();
    }
}
