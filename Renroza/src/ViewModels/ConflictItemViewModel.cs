/*
 * View models for showing sync conflicts: each ConflictItemViewModel holds one conflicting pair of
 * local and remote text, a description, button labels and the IConflictHost whose commands it
 * exposes, and ConflictualEntityViewModel groups such items under a header and subheader. Every
 * setter returns early when the new value equals the stored one, so OnPropertyChanged runs only on
 * a real change. The Design classes fill these types with fixed sample values. DummyConflitHost
 * supplies DummyCommand instances so sample items still have a host with commands.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.Core.Sync;
using Renroza.Localization;
using Renroza.Services;

namespace Renroza.ViewModels
{
	/// <summary>
	/// One conflict between local and remote state. VisualParent may point back to the
	/// ConflictualEntityViewModel group that lists this item, but nothing in this class sets it, so
	/// it stays null until a caller assigns it.
	/// </summary>
	public class ConflictItemViewModel : BaseViewModel, IConflict
	{
		private ConflictualEntityViewModel _visualParent;

		public ConflictualEntityViewModel VisualParent
		{
			get => _visualParent;
			set
			{
				// Static object.Equals tolerates null on either side, so setting from or to null
				// never throws; types without their own Equals override compare by reference here.
				if (Equals(_visualParent, value))
					return;
				_visualParent = value;
				OnPropertyChanged(nameof(VisualParent));
			}
		}

		private IConflictHost _host;

		public IConflictHost Host
		{
			get => _host;
			set
			{
				if (Equals(_host, value))
					return;
				_host = value;
				OnPropertyChanged(nameof(Host));
			}
		}

		private SyncEntityType _type;

		public SyncEntityType Type
		{
			get => _type;
			set
			{
				if (_type == value)
					return;
				_type = value;
				OnPropertyChanged(nameof(Type));
			}
		}

		private ConflictualMetadata _metadata;

		public ConflictualMetadata Metadata
		{
			get => _metadata;
			set
			{
				if (_metadata == value)
					return;
				_metadata = value;
				OnPropertyChanged(nameof(Metadata));
			}
		}

		private string _id;

		public string Id
		{
			get => _id;
			set
			{
				// Ordinal comparison is an exact, culture-independent character match, so values
				// that differ only in case still count as a change; two nulls are equal and skip
				// the notification.
				if (string.Equals(_id, value, System.StringComparison.Ordinal))
					return;
				_id = value;
				OnPropertyChanged(nameof(Id));
			}
		}

		private string _description;

		public string Description
		{
			get => _description;
			set
			{
				if (string.Equals(_description, value, System.StringComparison.Ordinal))
					return;
				_description = value;
				OnPropertyChanged(nameof(Description));
			}
		}

		private string _localValue;

		public string LocalValue
		{
			get => _localValue;
			set
			{
				if (string.Equals(_localValue, value, System.StringComparison.Ordinal))
					return;
				_localValue = value;
				OnPropertyChanged(nameof(LocalValue));
			}
		}

		private string _remoteValue;

		public string RemoteValue
		{
			get => _remoteValue;
			set
			{
				if (string.Equals(_remoteValue, value, System.StringComparison.Ordinal))
					return;
				_remoteValue = value;
				OnPropertyChanged(nameof(RemoteValue));
			}
		}

		private bool _isClosing;

		public bool IsClosing
		{
			get => _isClosing;
			set
			{
				if (_isClosing == value)
					return;
				_isClosing = value;
				OnPropertyChanged(nameof(IsClosing));
			}
		}

		/// <summary>
		/// Defaults to false until a caller sets it.
		/// </summary>
		private bool _canKeepBoth;

		public bool CanKeepBoth
		{
			get => _canKeepBoth;
			set
			{
				if (_canKeepBoth == value)
					return;
				_canKeepBoth = value;
				OnPropertyChanged(nameof(CanKeepBoth));
			}
		}

		private string _keepLocalText;

		public string KeepLocalText
		{
			get => _keepLocalText;
			set
			{
				if (string.Equals(_keepLocalText, value, System.StringComparison.Ordinal))
					return;
				_keepLocalText = value;
				OnPropertyChanged(nameof(KeepLocalText));
			}
		}

		private string _keepRemoteText;

		public string KeepRemoteText
		{
			get => _keepRemoteText;
			set
			{
				if (string.Equals(_keepRemoteText, value, System.StringComparison.Ordinal))
					return;
				_keepRemoteText = value;
				OnPropertyChanged(nameof(KeepRemoteText));
			}
		}

		public ConflictItemViewModel()
		{
		}
	}

	/// <summary>
	/// Sample conflict item describing a file whose local copy changed 5 seconds ago and whose
	/// remote copy changed 4 hours ago, with both timestamps rendered as text in the current UI
	/// culture.
	/// </summary>
	public class DesignConflictItemViewModel : ConflictItemViewModel
	{
		public DesignConflictItemViewModel()
		{
			Host = new DummyConflitHost();
			Description = Shared.Conflict_Description_File;
			CanKeepBoth = true;
			KeepLocalText = Shared.Conflict_Dialog_CTA_KeepLocal;
			KeepRemoteText = Shared.Conflict_Dialog_CTA_KeepRemote;

			// creation date (5 seconds ago from now, shown in local time)
			var culture = CultureInfo.CurrentUICulture;
			// This is a substring test on the culture name: "en-US" yields "MMM dd, yyyy HH:mm"
			// (month first), while "fr-FR" yields "dd MMM yyyy HH:mm" (day first).
			string format = culture.Name.Contains("en") ? "MMM dd, yyyy HH:mm" : "dd MMM yyyy HH:mm";
			// Timestamps are taken in UTC and converted with ToLocalTime only for the displayed
			// date; GenericHelpers.Ago receives the UTC value itself.
			var localCreationDate = System.DateTime.UtcNow.AddSeconds(-5);
			var localDateText = localCreationDate.ToLocalTime().ToString(format, culture);
			var localAgoText = GenericHelpers.Ago(localCreationDate);
			// The format string receives the relative text as argument 0 and the absolute date as
			// argument 1.
			LocalValue = string.Format(Shared.Conflict_Format_ModifiedAt, localAgoText, localDateText);

			var remoteCreationDate = System.DateTime.UtcNow.AddHours(-4);
			var remoteDateText = remoteCreationDate.ToLocalTime().ToString(format, culture);
			var remoteAgoText = GenericHelpers.Ago(remoteCreationDate);
			RemoteValue = string.Format(Shared.Conflict_Format_ModifiedAt, remoteAgoText, remoteDateText);
		}
	}

	public class ConflictualEntityViewModel : BaseViewModel
	{
		private string _header;

		public string Header
		{
			get => _header;
			set
			{
				if (string.Equals(_header, value, System.StringComparison.Ordinal))
					return;
				_header = value;
				OnPropertyChanged(nameof(Header));
			}
		}

		private string _subHeader;

		public string SubHeader
		{
			get => _subHeader;
			set
			{
				if (string.Equals(_subHeader, value, System.StringComparison.Ordinal))
					return;
				_subHeader = value;
				OnPropertyChanged(nameof(SubHeader));
			}
		}

		/// <summary>
		/// Starts as an empty collection so a new group's Conflicts is never null; replacing the
		/// whole collection raises a Conflicts change, while adding or removing items relies on
		/// ObservableCollection's own notifications.
		/// </summary>
		private ObservableCollection<ConflictItemViewModel> _conflicts = new ObservableCollection<ConflictItemViewModel>();

		public ObservableCollection<ConflictItemViewModel> Conflicts
		{
			get => _conflicts;
			set
			{
				if (Equals(_conflicts, value))
					return;
				_conflicts = value;
				OnPropertyChanged(nameof(Conflicts));
			}
		}
	}

	/// <summary>
	/// Sample group with a single file-conflict item.
	/// </summary>
	public class DesignConflictGroupViewModel : ConflictualEntityViewModel
	{
		public DesignConflictGroupViewModel()
		{
			Header = "Sample Artist - Sample Song";
			SubHeader = "Folder 1";
			Conflicts = new System.Collections.ObjectModel.ObservableCollection<ConflictItemViewModel>
			{
				new DesignConflictItemViewModel()
			};
		}
	}

	/// <summary>
	/// Sample group that pairs the file conflict with a rename conflict whose local and remote
	/// values are plain names rather than timestamps; the rename item leaves CanKeepBoth at its
	/// default false.
	/// </summary>
	public class DesignConflictGroupViewModel_Rename : ConflictualEntityViewModel
	{
		public DesignConflictGroupViewModel_Rename()
		{
			Header = "Sample Artist - Sample Song";
			SubHeader = "Folder 1";
			Conflicts = new System.Collections.ObjectModel.ObservableCollection<ConflictItemViewModel>
			{
				new DesignConflictItemViewModel(),
				new ConflictItemViewModel()
				{
					Host = new DummyConflitHost(),
					Description = Shared.Conflict_Description_Rename,
					LocalValue = "Sample Artist - Sample Song",
					RemoteValue = "My Sample Song",
					KeepLocalText = Shared.Conflict_Dialog_CTA_Rename_Local,
					KeepRemoteText = Shared.Conflict_Dialog_CTA_Rename_Remote
				}
			};
		}
	}
	
	/// <summary>
	/// IConflictHost whose three commands are all DummyCommand instances, so the sample items have
	/// commands to bind to.
	/// </summary>
	public class DummyConflitHost : IConflictHost
	{
		public ICommand KeepLocalCommand { get; set; } = new DummyCommand();
		public ICommand KeepRemoteCommand { get; set; } = new DummyCommand();
		public ICommand KeepBothCommand { get; set; } = new DummyCommand();
	}
}
