using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Renroza.ViewModels;

/// <summary>
/// View model with validation errors per property (shown by the bound controls through
/// INotifyDataErrorInfo) and one general message for the form.
/// </summary>
public class ErrorBaseViewModel : BaseViewModel, INotifyDataErrorInfo
{
    protected readonly Dictionary<string, List<string>> _propertyErrors = new();

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    public bool HasErrors => _propertyErrors.Count > 0;

    private string _genericErrorMessage = "";
    public string GenericErrorMessage
    {
        get => _genericErrorMessage;
        set => SetProp(ref _genericErrorMessage, value);
    }

    public IEnumerable GetErrors(string? propertyName)
    {
        if (propertyName != null && _propertyErrors.TryGetValue(propertyName, out var errors))
            return errors;
        return Array.Empty<string>();
    }

    public void AddError(string propertyName, string errorMessage)
    {
        if (!_propertyErrors.TryGetValue(propertyName, out var errors))
        {
            errors = new List<string>();
            _propertyErrors[propertyName] = errors;
        }
        errors.Add(errorMessage);
        OnErrorsChanged(propertyName);
    }

    /// <summary>Removes one message of the property; its other errors stay.</summary>
    public void RemoveError(string propertyName, string errorMessage)
    {
        if (!_propertyErrors.TryGetValue(propertyName, out var errors) || !errors.Remove(errorMessage))
            return;
        if (errors.Count == 0)
            _propertyErrors.Remove(propertyName);
        OnErrorsChanged(propertyName);
    }

    /// <summary>Removes every error of the property.</summary>
    public void ClearError(string propertyName)
    {
        if (_propertyErrors.Remove(propertyName))
            OnErrorsChanged(propertyName);
    }

    /// <summary>Removes every property error and the general message.</summary>
    public void ClearAllErrors()
    {
        var propertyNames = _propertyErrors.Keys.ToList();
        _propertyErrors.Clear();
        foreach (var propertyName in propertyNames)
            OnErrorsChanged(propertyName);
        GenericErrorMessage = "";
    }

    private void OnErrorsChanged(string propertyName)
    {
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        OnPropertyChanged(nameof(HasErrors));
    }
}
