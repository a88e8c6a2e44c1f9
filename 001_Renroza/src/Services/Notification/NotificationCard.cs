using System.Windows.Input;
using Renroza.Core;
using Renroza.Core.Localization;
using Renroza.ViewModels;

namespace Renroza.Services.Notification;

/// <summary>
/// A toast or card model with up to two buttons. Each With* call replaces the command and text for
/// its slot and returns this, so calls can be chained.
/// </summary>
public class NotificationCard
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

  public NotificationCard() { }

  /// <summary>
  /// A card made from a message alone gets an empty title, not a null one.
  /// </summary>
  public NotificationCard(NotificationCardType type, string message) : this(type, "", message) { }
  public NotificationCard(NotificationCardType type, string title, string message)
  {
    Type = type;
    Message = message;
    Title = title;
  }

  public NotificationCard WithPrimaryAction(string actionName, Func<Task> action)
  {
    _primaryFunc = action;
    PrimaryCommandText = actionName;
    PrimaryCommand = new AsyncCommand(action);
    return this;
  }
  
  public NotificationCard WithPrimaryAction(string actionName, Action action)
  {
    _primaryAction = action;
    PrimaryCommandText = actionName;
    PrimaryCommand = new RelayCommand(action);
    return this;
  }
  
  public NotificationCard WithSecondaryAction(string actionName, Func<Task> action)
  {
    _secondaryFunc = action;
    SecondaryCommandText = actionName;
    SecondaryCommand = new AsyncCommand(action);
    return this;
  }

  public NotificationCard WithSecondaryAction(string actionName, Action action)
  {
    _secondaryAction = action;
    SecondaryCommandText = actionName;
    SecondaryCommand = new RelayCommand(action);
    return this;
  }

  /// <summary>
  /// Shows a button that runs a no-op command; used as a plain dismiss.
  /// </summary>
  public NotificationCard WithSecondaryAction(string actionName)
  {
    SecondaryCommandText = actionName;
    SecondaryCommand = new DummyCommand();
    return this;
  }
  
  /// <summary>
  /// Both conflict cards share the title and button text and differ only in the message.
  /// </summary>
  public static NotificationCard CourseConflict(Func<Task> action)
  {
    return new NotificationCard(NotificationCardType.Warning, Renroza.Core.Localization.Notifications.Conflict_Generic_Title, Renroza.Core.Localization.Notifications.Conflict_Course_Message)
      .WithPrimaryAction(Renroza.Core.Localization.Notifications.Conflict_CTA_Primary, action);
  }
  
  public static NotificationCard FileConflict(Func<Task> action)
  {
    return new NotificationCard(NotificationCardType.Warning, Renroza.Core.Localization.Notifications.Conflict_Generic_Title, Renroza.Core.Localization.Notifications.Conflict_Generic_Message)
      .WithPrimaryAction(Renroza.Core.Localization.Notifications.Conflict_CTA_Primary, action);
  }
}

/// <summary>
/// Fixed sample content with no-op commands, for showing the card at design time.
/// </summary>
public class DesignNotificationCard : NotificationCard
{
  public DesignNotificationCard()
  {
    Type = NotificationCardType.Info;
    Title = "Oops";
    Message = "Something went wrong on our end.";
    PrimaryCommand = new DummyCommand();
    SecondaryCommand = new DummyCommand();
    PrimaryCommandText = "Primary action";
    SecondaryCommandText = "Secondary action";
  }
}
