using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.ViewModels;

namespace Renroza.Services.Notification;

/// <summary>
/// A toast or card model with up to two buttons. Each With* call replaces the command and text for
/// its slot and returns this, so calls can be chained. A button runs its action and closes the
/// toast.
/// </summary>
public class NotificationToast
{
  /// <summary>
  /// Both the raw delegate and its wrapped command are kept, so the action can be run directly as
  /// well as bound.
  /// </summary>
  public Action? _primaryAction = null;
  public Action? _secondaryAction = null;
  public Func<Task>? _primaryFunc = null;
  public Func<Task>? _secondaryFunc = null;

  public string? Title { get; set; }
  public string? Message { get; set; }
  public NotificationCardType Type { get; set; }
  
  public string? PrimaryCommandText { get; set; }
  public string? SecondaryCommandText { get; set; }
  public ICommand? PrimaryCommand { get; set; }
  public ICommand? SecondaryCommand { get; set; }
  
  public List<NotificationDto>? Notifications { get; set; }

  /// <summary>
  /// Seconds before the toast closes by itself; 0 keeps it until it is closed.
  /// </summary>
  public int Duration { get; set; } = 8;

  /// <summary>
  /// A fixed width for long texts; NaN lets the view size the toast.
  /// </summary>
  public double Width { get; set; } = double.NaN;

  public bool IsClosed { get; private set; }

  /// <summary>
  /// Raised once, when the toast starts closing (a click, a button, its time, or its notifications
  /// seen elsewhere).
  /// </summary>
  public event Action? Closing;

  public NotificationToast() { }

  /// <summary>
  /// A card made from a message alone gets an empty title, not a null one.
  /// </summary>
  public NotificationToast(NotificationCardType type, string message) : this(type, "", message) { }
  public NotificationToast(NotificationCardType type, string message, int duration) : this(type, "", message, duration) { }
  public NotificationToast(NotificationCardType type, string title, string message)
  {
    Type = type;
    Message = message;
    Title = title;
  }

  public NotificationToast(NotificationCardType type, string title, string message, int duration) : this(type, title, message)
  {
    Duration = duration;
  }

  /// <summary>
  /// A toast described by the server (the body of a 403 or 404).
  /// </summary>
  public NotificationToast(NotificationToastDto dto) : this(dto.Type, dto.Title ?? "", dto.Message ?? "", dto.ExpiresAfterSeconds) { }

  public void Close()
  {
    if (IsClosed)
      return;
    IsClosed = true;
    Closing?.Invoke();
  }

  public NotificationToast WithPrimaryAction(string actionName, Func<Task> action)
  {
    _primaryFunc = action;
    PrimaryCommandText = actionName;
    PrimaryCommand = new AsyncCommand(async () => { Close(); await action(); });
    return this;
  }
  
  public NotificationToast WithPrimaryAction(string actionName, Action action)
  {
    _primaryAction = action;
    PrimaryCommandText = actionName;
    PrimaryCommand = new RelayCommand(() => { Close(); action(); });
    return this;
  }
  
  public NotificationToast WithSecondaryAction(string actionName, Func<Task> action)
  {
    _secondaryFunc = action;
    SecondaryCommandText = actionName;
    SecondaryCommand = new AsyncCommand(async () => { Close(); await action(); });
    return this;
  }

  public NotificationToast WithSecondaryAction(string actionName, Action action)
  {
    _secondaryAction = action;
    SecondaryCommandText = actionName;
    SecondaryCommand = new RelayCommand(() => { Close(); action(); });
    return this;
  }

  /// <summary>
  /// Shows a button that only closes the toast; used as a plain dismiss.
  /// </summary>
  public NotificationToast WithSecondaryAction(string actionName)
  {
    SecondaryCommandText = actionName;
    SecondaryCommand = new RelayCommand(Close);
    return this;
  }
  
  /// <summary>
  /// Both conflict cards share the title and button text and differ only in the message.
  /// </summary>
  public static NotificationToast CourseConflict(Func<Task> action)
  {
    return new NotificationToast(NotificationCardType.Warning, Renroza.Core.Localization.Notifications.Conflict_Generic_Title, Renroza.Core.Localization.Notifications.Conflict_Course_Message)
      .WithPrimaryAction(Renroza.Core.Localization.Notifications.Conflict_CTA_Primary, action);
  }
  
  public static NotificationToast FileConflict(Func<Task> action)
  {
    return new NotificationToast(NotificationCardType.Warning, Renroza.Core.Localization.Notifications.Conflict_Generic_Title, Renroza.Core.Localization.Notifications.Conflict_Generic_Message)
      .WithPrimaryAction(Renroza.Core.Localization.Notifications.Conflict_CTA_Primary, action);
  }
}

/// <summary>
/// Fixed sample content with no-op commands, for showing the card at design time.
/// </summary>
public class DesignNotificationCard : NotificationToast
{
  public DesignNotificationCard()
  {
    Type = NotificationCardType.Information;
    Title = "Oops";
    Message = "Something went wrong on our end.";
    PrimaryCommand = new DummyCommand();
    SecondaryCommand = new DummyCommand();
    PrimaryCommandText = "Primary action";
    SecondaryCommandText = "Secondary action";
  }
}
