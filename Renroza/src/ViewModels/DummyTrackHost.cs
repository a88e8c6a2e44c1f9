/*
 * Implements ITrackHost with a DummyCommand as its delete-track command, so no real host is
 * needed.
 */
using System.Text.Json.Serialization;
using System.Windows.Input;
using Renroza.Core;

namespace Renroza.ViewModels;

public class DummyTrackHost : ITrackHost
{
    public ICommand DeleteTrackCommand { get; set; }

    public DummyTrackHost()
    {
        DeleteTrackCommand = new DummyCommand();
    }
}
