/*
 * Base for main content views, with an empty overridable Dispose.
 */
using System;

namespace Renroza.ViewModels;

public class MainContentViewModel : BaseViewModel, IDisposable
{
    public virtual void Dispose()
    {
        
    }
}
