/*
 * Backs the tempo dialog, which offers three modes: an immediate tempo, a transition from a start
 * tempo to a target tempo over a duration, or removal. Each input is a string that is validated as
 * it changes and again by HasError. Errors are kept per property in the base class, and
 * SetErrorMessage merges them into GenericErrorMessage. Switching mode clears every error and
 * revalidates only the fields of the new mode. The Get methods parse the raw strings and assume
 * HasError has just returned false.
 */
using System;
using System.Linq;
using System.Text;
using Renroza.Core.Localization;
using Renroza.Localization;
using Renroza.ViewModels;

namespace Renroza.ViewModels;

public class EditTempoViewModel : ErrorBaseViewModel, IDialogContent
{
    private bool immediate;
    private string immediateValue;
    /// <summary>
    /// Inclusive upper bound for every tempo field; the lower bound is 1.
    /// </summary>
    private int _maxTempo = 500;
    private string _immediateValueError;
    private string _fromValueError;
    private string _toValueError;
    private string _durationError;

    public string ImmediateValueError
    {
        get => _immediateValueError;
        set
        {
            if (string.Equals(_immediateValueError, value, StringComparison.Ordinal)) return;
            _immediateValueError = value;
            OnPropertyChanged();
        }
    }

    public string FromValueError
    {
        get => _fromValueError;
        set
        {
            if (string.Equals(_fromValueError, value, StringComparison.Ordinal)) return;
            _fromValueError = value;
            OnPropertyChanged();
        }
    }

    public string ToValueError
    {
        get => _toValueError;
        set
        {
            if (string.Equals(_toValueError, value, StringComparison.Ordinal)) return;
            _toValueError = value;
            OnPropertyChanged();
        }
    }

    public string DurationError
    {
        get => _durationError;
        set
        {
            if (string.Equals(_durationError, value, StringComparison.Ordinal)) return;
            _durationError = value;
            OnPropertyChanged();
        }
    }

    public bool Immediate
    {
        get => immediate;
        set
        {
            if (immediate == value) return;
            immediate = value;
            OnPropertyChanged();

            // Clearing first drops errors left by transition fields, which would otherwise keep
            // HasErrors true in immediate mode.
            ClearAllErrors();

            ValidateTempoValue("ImmediateValue", ImmediateValue);
            SetErrorMessage();
        }
    }


    private bool transition;

    public bool Transition
    {
        get => transition;
        set
        {
            if (transition == value) return;
            transition = value;
            OnPropertyChanged();

            //Revalidate after clearing errors related to other options
            ClearAllErrors();

            ValidateTempoValue("TargetValue", TargetValue);
            ValidateTempoValue("StartValue", StartValue);
            ValidateDurationValue();
            SetErrorMessage();
        }
    }

    private bool remove;

    public bool Remove
    {
        get => remove;
        set
        {
            if (remove == value) return;
            remove = value;
            OnPropertyChanged();

            //Revalidate after clearing errors related to other options
            ClearAllErrors();
            // Removal takes no input, so only the merged message is refreshed.
            SetErrorMessage();
        }
    }

    private bool _showRemoveOption;

    public bool ShowRemoveOption
    {
        get => _showRemoveOption;
        set
        {
            if (_showRemoveOption == value) return;
            _showRemoveOption = value;
            OnPropertyChanged();
        }
    }

    public string ImmediateValue
    {
        get => immediateValue;
        set
        {
            if (string.Equals(immediateValue, value, StringComparison.Ordinal)) return;
            immediateValue = value;
            OnPropertyChanged();

            ValidateTempoValue("ImmediateValue", value);
            SetErrorMessage();
        }
    }


    private string targetValue;

    public string TargetValue
    {
        get => targetValue;
        set
        {
            if (string.Equals(targetValue, value, StringComparison.Ordinal)) return;
            targetValue = value;
            OnPropertyChanged();

            ValidateTempoValue("TargetValue", value);
            SetErrorMessage();
        }
    }

    private string startValue;

    public string StartValue
    {
        get => startValue;
        set
        {
            if (string.Equals(startValue, value, StringComparison.Ordinal)) return;
            startValue = value;
            OnPropertyChanged();

            ValidateTempoValue("StartValue", value);
            SetErrorMessage();
        }
    }

    private string transitionDuration;

    public string TransitionDuration
    {
        get => transitionDuration;
        set
        {
            if (string.Equals(transitionDuration, value, StringComparison.Ordinal)) return;
            transitionDuration = value;
            OnPropertyChanged();

            ValidateDurationValue();
            SetErrorMessage();
        }
    }

    private int _maxDurationLimit;

    /// <summary>
    /// Starts at 0, so any positive duration fails validation until the owner sets a limit.
    /// </summary>
    public int MaxDurationLimit
    {
        get => _maxDurationLimit;
        set
        {
            if (_maxDurationLimit == value) return;
            _maxDurationLimit = value;
            OnPropertyChanged();
        }
    }

    public EditTempoViewModel()
    {
    }

    /// <summary>
    /// Outside immediate mode this falls back to the target tempo; float.Parse throws if
    /// ImmediateValue is not a number.
    /// </summary>
    public float GetImmediateTempoValue()
    {
        if (!Immediate) return GetTargetTempoValue();

        return float.Parse(ImmediateValue);
    }

    /// <summary>
    /// Raises anything below 1 to 1, e.g. "0" yields 1; text that is not a number throws.
    /// </summary>
    public float GetStartTempoValue()
    {
        //Let's check that startValue isn't set to zero, otherwise the timing engine will bug out
        return Math.Max(1, float.Parse(StartValue));
    }

    /// <summary>
    /// Parses as an integer and raises it to at least 1 before widening to float.
    /// </summary>
    public float GetTargetTempoValue()
    {
        //Let's check that targetValue isn't set to zero, otherwise the timing engine will bug out
        return Math.Max(1, int.Parse(TargetValue));
    }

    /// <summary>
    /// No clamp is applied; empty or non-integer text throws, which HasError reports beforehand in
    /// transition mode.
    /// </summary>
    public int GetDuration()
    {
        return int.Parse(TransitionDuration);
    }

    /// <summary>
    /// Replaces any earlier error for the property. Blank input gets no error here, because
    /// required fields are checked only in HasError. Non-integers such as "12.5" get the same range
    /// message as out-of-range numbers. With the limit of 500, "0" and "501" fail and "500" passes.
    /// </summary>
    private void ValidateTempoValue(string propertyName, string value)
    {
        ClearError(propertyName);

        if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value)) return;

        if (!int.TryParse(value, out var tempo))
        {
            AddError(propertyName, string.Format(Editor.Tempo_Error_Range, _maxTempo.ToString()));
            return;
        }

        if (tempo < 1 || tempo > _maxTempo)
            AddError(propertyName, string.Format(Editor.Tempo_Error_Range, _maxTempo.ToString()));
    }

    /// <summary>
    /// Blank input is allowed here, as with tempos. Non-integers get a digits-only message, and
    /// only the upper limit is checked, e.g. with a limit of 8, "9" fails and "8" passes.
    /// </summary>
    private void ValidateDurationValue()
    {
        ClearError("TransitionDuration");
        if (string.IsNullOrEmpty(TransitionDuration) || string.IsNullOrWhiteSpace(TransitionDuration)) return;

        if (!int.TryParse(TransitionDuration, out var duration))
        {
            AddError("TransitionDuration", Editor.Tempo_Error_DigitsOnly);
            return;
        }

        if (duration > MaxDurationLimit)
            AddError("TransitionDuration", string.Format(Editor.Tempo_Error_TransitionTooLong, MaxDurationLimit));
    }

    private void CheckThatValueIsNotNullOrEmpty(string propertyName, string value)
    {
        if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value))
            AddError(propertyName, Common.Field_FieldRequired);
    }

    /// <summary>
    /// Checks only the active mode's fields, with immediate taking priority over transition. When
    /// neither mode is set, any remaining errors decide the result. The required checks run after
    /// the value checks, so a blank field, which the value checks skip, still gets an error.
    /// </summary>
    public bool HasError()
    {
        //Validations
        if (Immediate)
        {
            ValidateTempoValue("ImmediateValue", ImmediateValue);
            CheckThatValueIsNotNullOrEmpty("ImmediateValue", ImmediateValue);
        }
        else if (Transition)
        {
            ValidateTempoValue("StartValue", StartValue);
            ValidateTempoValue("TargetValue", TargetValue);
            ValidateDurationValue();

            CheckThatValueIsNotNullOrEmpty("StartValue", StartValue);
            CheckThatValueIsNotNullOrEmpty("TargetValue", TargetValue);
            CheckThatValueIsNotNullOrEmpty("TransitionDuration", TransitionDuration);
        }

        SetErrorMessage();

        return HasErrors;
    }

    /// <summary>
    /// Takes the first message of each property, one per line, and trims the trailing line break.
    /// </summary>
    private void SetErrorMessage()
    {
        var errorBuilder = new StringBuilder();

        foreach (var error in _propertyErrors.Values)
            errorBuilder.AppendLine(error.First());

        GenericErrorMessage = errorBuilder.ToString().TrimEnd('\r', '\n');
    }
}
