/*
 * View model bound by an editor view: it holds the document, errors, selections, read-only state
 * and a zoom scale. Scale and ScaleText are two views of one value. Each setter updates both
 * backing fields and raises change notifications for both, so a slider and a percent text box stay
 * in step. Zoom commands step the scale by 0.1 within fixed bounds.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Jalmenex.STEditor.Editor.Behaviors;
using StParser;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using CommunityToolkit.Mvvm.Input;

namespace Jalmenex.STEditor.Infrastructure.Adapters;

public sealed class EditorViewModel : ObservableRecipient
{
    /// <summary>
    /// Bounds for Scale. ScaleText checks the same range expressed in percent, 20 to 400.
    /// </summary>
    private const double MinScale = 0.2;
    private const double MaxScale = 4d;
    private const double ZoomStep = 0.1;

    private IReadOnlyCollection<ProgramError> _errors;
    private TextLocation _navigateToLocation;
    private SelectionPosition _textSelection;
    private bool _isReadOnly;
    private ObservableCollection<TextSegment> _multiEditSelections = new();
    private double _scale = 1d;
    /// <summary>
    /// Kept in step with _scale: both setters write it directly rather than deriving it on read.
    /// </summary>
    private string _scaleText = "100%";

    public EditorViewModel(
        string compilationUnitId,
        ICommand editionCompletedCommand,
        IEnumerable<ProgramError> errors,
        TextDocument document)
    {
        // The errors are copied into a list, so later changes to the passed sequence do not show
        // up in Errors.
        _errors = errors.ToList();
        CompilationUnitId = compilationUnitId;
        EditionCompletedCommand = editionCompletedCommand;
        Document = document;
        ZoomInCommand = new RelayCommand(ZoomIn);
        ZoomOutCommand = new RelayCommand(ZoomOut);
        ZoomResetCommand = new RelayCommand(ZoomReset);
        ScalePresets = CreateScalePresets();
    }

    public bool IsReadOnly
    {
        get => _isReadOnly;
        set { _isReadOnly = value; OnPropertyChanged(nameof(IsReadOnly)); }
    }

    public IReadOnlyCollection<ProgramError> Errors
    {
        get => _errors;
        set { _errors = value; OnPropertyChanged(nameof(Errors)); }
    }

    public ObservableCollection<TextSegment> MultiEditSelections
    {
        get => _multiEditSelections;
        set { _multiEditSelections = value; OnPropertyChanged(nameof(MultiEditSelections)); }
    }

    public TextLocation NavigateToLocation
    {
        get => _navigateToLocation;
        set { _navigateToLocation = value; OnPropertyChanged(nameof(NavigateToLocation)); }
    }

    public SelectionPosition TextSelection
    {
        get => _textSelection;
        set { _textSelection = value; OnPropertyChanged(nameof(TextSelection)); }
    }

    public int CaretPosition { get; set; }
    public ICommand EditionCompletedCommand { get; }

    /// <summary>
    /// The text that the editor shows and edits, with its undo history.
    /// </summary>
    public TextDocument Document { get; }

    public double Scale
    {
        get => _scale;
        set
        {
            // Clamps to [0.2, 4]: ZoomIn at 3.95 gives 4.05, which is stored as 4. An unchanged
            // value raises no notification.
            var newValue = Math.Max(MinScale, Math.Min(MaxScale, value));
            if (_scale == newValue)
            {
                return;
            }
            _scale = newValue;
            _scaleText = FormatPercent(newValue);
            OnPropertyChanged(nameof(Scale));
            OnPropertyChanged(nameof(ScaleText));
        }
    }

    public string ScaleText
    {
        get => _scaleText;
        set
        {
            // Accepts "150%" or "150", which gives scale 1.5 and text "150%". Unparsable text or
            // values outside 20 to 400 leave the state unchanged, but the notification still fires
            // so a bound text box shows the current text again.
            if (TryParsePercent(value, out var percent) && !(percent < 20d || percent > 400d))
            {
                var newScale = percent / 100d;
                Scale = newScale;
                // Reformats even when Scale ignored the value as unchanged: typing "100.0%" at
                // scale 1 is shown again as "100%".
                _scaleText = FormatPercent(newScale);
                OnPropertyChanged(nameof(ScaleText));
            }
            else
            {
                OnPropertyChanged(nameof(ScaleText));
            }
        }
    }

    public IReadOnlyList<string> ScalePresets { get; }
    public ICommand ZoomInCommand { get; }
    public ICommand ZoomOutCommand { get; }
    public ICommand ZoomResetCommand { get; }

    internal string CompilationUnitId { get; }

    private void ZoomIn() => Scale += ZoomStep;
    private void ZoomOut() => Scale -= ZoomStep;
    private void ZoomReset() => Scale = 1d;

    /// <summary>
    /// "0.##" keeps at most two decimals, which hides floating drift: two ZoomIn steps from 1 give
    /// 1.2000000000000002, shown as "120%".
    /// </summary>
    private static string FormatPercent(double scale) =>
        $"{scale * 100d:0.##}%";

    private static bool TryParsePercent(string? text, out double percent)
    {
        percent = 0d;
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }

        // Trailing percent signs are stripped after trimming, and NumberStyles.Float accepts the
        // remaining trailing space. So " 150 %" becomes "150 " and parses as 150, using the
        // current culture's decimal separator.
        var normalized = text.Trim().TrimEnd('%');
        return double.TryParse(normalized, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out percent);
    }

    private static IReadOnlyList<string> CreateScalePresets()
    {
        var presets = new List<string>();
        // Steps by 20 below 200 and by 50 from 200 on, giving 20, 40 … 200, 250, 300, 350, 400:
        // fourteen presets.
        for (var percent = 20; percent <= 400; percent += percent < 200 ? 20 : 50)
        {
            presets.Add($"{percent}%");
        }

        return presets;
    }
}
