using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Avalonia.Threading;
using Renroza.Services.Playback;

namespace Renroza.ViewModels;

/// <summary>
/// Editor panel holding playback state and commands: play/stop, loop, metronome, countdown and
/// speed.
/// </summary>
public class EditorModule_Playback : TablatureEditorModule
{
	private readonly IPlaybackEngine _playbackEngine;
	private readonly IPlaybackAnimationManager? _playbackAnimation;

	/// <summary>
	/// A played note stays lit on the handpan picture this long after it was last played.
	/// </summary>
	private static readonly TimeSpan NoteLightDuration = TimeSpan.FromMilliseconds(250);
	private readonly Dictionary<InteractiveHandpanNoteViewModel, int> _noteLightings = [];

	public bool MetronomeEnabled
	{
		get;
		set
		{
			if (field == value)
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public bool CountdownEnabled
	{
		get;
		set
		{
			if (field == value)
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public bool LoopEnabled
	{
		get;
		set
		{
			if (field == value)
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Playback speed as a percentage; 100 is normal speed, and the step methods keep it within 5
	/// to 150.
	/// </summary>
	public int SpeedRatio
	{
		get;
		set
		{
			if (field == value)
				return;
			field = value;
			OnPropertyChanged();
		}
	} = 100;

	public ICommand TogglePlaybackCommand
	{
		get;
		protected set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public ICommand ToggleLoopPlaybackCommand
	{
		get;
		protected set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public ICommand ToggleCountdownCommand
	{
		get;
		protected set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public ICommand ToggleMetronomeCommand
	{
		get;
		protected set
		{
			if (Equals(field, value))
				return;
			field = value;
			OnPropertyChanged();
		}
	}

	public EditorModule_Playback()
	{
	}

	public EditorModule_Playback(IPlaybackEngine playbackEngine, IPlaybackAnimationManager playbackAnimation)
	{
		_playbackEngine = playbackEngine;
		_playbackAnimation = playbackAnimation;
	}

	public override void Init(TablatureEditorViewModel editor)
	{
		Editor = editor;

		TogglePlaybackCommand = new RelayCommand(TogglePlayback);

		ToggleLoopPlaybackCommand = new RelayCommand(_ =>
		{
			LoopEnabled = !LoopEnabled;
		});

		ToggleMetronomeCommand = new RelayCommand(_ =>
		{
			MetronomeEnabled = !MetronomeEnabled;
		});

		ToggleCountdownCommand = new RelayCommand(_ =>
		{
			CountdownEnabled = !CountdownEnabled;
		});

		// Speed changes reach the engine through a handler with an argument of 200, so rapid steps
		// are not each pushed on their own.
		AddValueChangedHandler(nameof(SpeedRatio), SpeedRatioChanged, 200);

		_playbackAnimation!.NotePlayed += OnNotePlayed;
	}

	public override void Dispose()
	{
		if (_playbackAnimation != null)
			_playbackAnimation.NotePlayed -= OnNotePlayed;
	}

	/// <summary>
	/// While this editor plays, its handpan picture lights each played note in the colour of its
	/// hand (IsPlayed), until the note has not been played again for NoteLightDuration.
	/// </summary>
	private void OnNotePlayed(NotePlayedArgs args)
	{
		var note = SelectedTrack?.Instrument.Notes.FirstOrDefault(n => n.AnimationId == args.NoteAnimationId);
		if (!Editor.IsPlaying || note == null)
			return;

		note.IsPlayed = args.PlayedByRightHand;
		int lighting = _noteLightings[note] = _noteLightings.GetValueOrDefault(note) + 1;
		DispatcherTimer.RunOnce(() =>
		{
			if (Editor.IsPlaying && _noteLightings[note] == lighting)
				note.IsPlayed = null;
		}, NoteLightDuration);
	}

	private void TogglePlayback()
	{
		// Playback cannot start or stop while dragging or when no track is selected.
		if (Editor.IsDragging || SelectedTrack == null)
			return;

		if (Editor.IsPlaying)
			StopPlayback();
		else
			StartPlayback();
	}

	private void StartPlayback()
	{
		// IsPlaying is set before SetCanEdit so that editing is disabled during playback.
		Editor.IsPlaying = true;
		Editor.SetCanEdit();

		// Clears the chord and note highlights left from editing so that only the notes the
		// playback plays are lit (OnNotePlayed).
		Editor.ChordChart.ClearChord();
		foreach (var track in Tablature.Tracks)
			track.Instrument.TurnOffHighlightedNotes();

		Editor.Edition.EndInputCompositionWindow();
		Editor.ShowSelection = false;

		_playbackEngine.StartPlayback(Editor);

		// Sleep is prevented until OnPlaybackStopped allows it again, so every start must be
		// matched by that callback.
		SleepService.Prevent();
	}

	/// <summary>
	/// Stop the playback using the playback engine
	/// </summary>
	public void StopPlayback()
	{
		_playbackEngine.StopPlayback();
	}

	/// <summary>
	/// When playback ends we want to reset the scrollbehavior, the canEdit flags and the selections
	/// </summary>
	public void OnPlaybackStopped(bool hasReachedPlaybackEnd, SplitSubdivision subdivision)
	{
		Editor.IsPlaying = false;
		Editor.SetCanEdit();
		Selection.VerticalScrollBehavior = ScrollBehavior.Default;
		Selection.HorizontalScrollBehavior = ScrollBehavior.Default;
		Editor.ShowSelection = true;

		// If the playback stopped before it reached the end,
		// and the current selection is a single subdivision or does not include the playback position,
		// then we reselect the position where the playback stopped
		if (subdivision != null
			&& !hasReachedPlaybackEnd
			&& (Selection.FromSubdivisionIndex == Selection.ToSubdivisionIndex
				|| subdivision.Index < Selection.FromSubdivisionIndex
				|| subdivision.Index > Selection.ToSubdivisionIndex))
		{
			Editor.SelectInCurrentTrack(subdivision.Index, 1);
		}

		// Restores the note highlights cleared when playback started.
		Editor.HighlightHandpanNotes();

		SleepService.Allow();
	}

	/// <summary>
	/// Skip to the selected subdivision
	/// </summary>
	public void PlaybackSeek(int subdivisionIndex)
	{
		// The index is not range-checked, and SelectedTrack must be non-null.
		var subdivision = SelectedTrack.Subdivisions[subdivisionIndex];
		_playbackEngine.Seek(subdivision);
	}

	/// <summary>
	/// Conform the playback engine speed ratio when it changes
	/// </summary>
	private void SpeedRatioChanged()
	{
		// A stopped engine reads the ratio when it next starts, so it is only pushed while
		// playing.
		if (_playbackEngine.IsPlaying())
			_playbackEngine.UpdateSpeedRatio();
	}

	/// <summary>
	/// Increase the speed of the playback by a small or a big step
	/// </summary>
	public void IncreaseSpeedRatio(bool bigChange)
	{
		// A big step from the minimum goes to 25 rather than 30, keeping big steps on multiples of
		// 25 (5 → 25 → 50).
		if (bigChange && SpeedRatio == 5)
			SpeedRatio = 25;
		else
		{
			int rate = bigChange ? 25 : 5;
			SpeedRatio = Math.Clamp(SpeedRatio + rate, 5, 150);
		}
	}

	public void DecreaseSpeedRatio(bool bigChange)
	{
		int rate = bigChange ? 25 : 5;
		SpeedRatio = Math.Clamp(SpeedRatio - rate, 5, 150);
	}
}

public class DesignEditorModule_Playback : EditorModule_Playback
{
	public DesignEditorModule_Playback(TablatureEditorViewModel editor)
	{
		Editor = editor;

		TogglePlaybackCommand = new DummyCommand();

		ToggleLoopPlaybackCommand = new RelayCommand(_ =>
		{
			LoopEnabled = !LoopEnabled;
		});

		ToggleMetronomeCommand = new RelayCommand(_ =>
		{
			MetronomeEnabled = !MetronomeEnabled;
		});

		ToggleCountdownCommand = new RelayCommand(_ =>
		{
			CountdownEnabled = !CountdownEnabled;
		});
	}
}
