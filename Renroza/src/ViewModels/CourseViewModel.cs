using System;
using Renroza.Core;
using Renroza.Localization;

namespace Renroza.ViewModels;

/// <summary>
/// One course card of the course presenter: its name, lesson count and whether the user holds its
/// token. The host's commands take this view model as their parameter.
/// </summary>
public class CourseViewModel : BaseViewModel
{
    private string _name;
    private string _lessonsCountString;
    private bool _hasAccess;
    private bool _isAdminMode;
    private ICourseHost _host;

    public CourseModel Model { get; private set; } = new();

    public string CourseId => Model.Id;
    public string Author => Model.Author;

    public string Name
    {
        get => _name;
        set
        {
            if (string.Equals(_name, value, StringComparison.Ordinal)) return;

            _name = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    public string LessonsCountString
    {
        get => _lessonsCountString;
        set
        {
            if (string.Equals(_lessonsCountString, value, StringComparison.Ordinal)) return;

            _lessonsCountString = value;
            OnPropertyChanged(nameof(LessonsCountString));
        }
    }

    /// <summary>
    /// True when the course token is among the user's course tokens; without it the card offers
    /// the course link instead of opening it.
    /// </summary>
    public bool HasAccess
    {
        get => _hasAccess;
        set
        {
            if (_hasAccess == value) return;

            _hasAccess = value;
            OnPropertyChanged(nameof(HasAccess));
        }
    }

    /// <summary>
    /// Shows the update and delete buttons.
    /// </summary>
    public bool IsAdminMode
    {
        get => _isAdminMode;
        set
        {
            if (_isAdminMode == value) return;

            _isAdminMode = value;
            OnPropertyChanged(nameof(IsAdminMode));
        }
    }

    public ICourseHost Host
    {
        get => _host;
        set
        {
            if (Equals(_host, value)) return;

            _host = value;
            OnPropertyChanged(nameof(Host));
        }
    }

    /// <summary>
    /// For design-time samples.
    /// </summary>
    public CourseViewModel()
    {
    }

    public CourseViewModel(CourseModel model, ICourseHost host, bool hasAccess, bool isAdminMode)
    {
        Host = host;
        HasAccess = hasAccess;
        IsAdminMode = isAdminMode;
        SetValues(model);
    }

    public void SetValues(CourseModel model)
    {
        Model = model;
        Name = model.Name;
        LessonsCountString = string.Format(Shared.Courses_LessonsCount, model.LessonsCount);
    }
}
