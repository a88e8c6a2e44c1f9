/*
 * Base for pages shown inside the home screen: loading and reactivation default to completed
 * tasks, and disposal disposes every object that subclasses add to _disposables.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renroza.ViewModels;

public abstract class HomePageViewModel : BaseViewModel, IDisposable
{
    protected List<IDisposable> _disposables = new();

    protected HomePageViewModel()
    {
       
    }

    public virtual Task LoadPageAsync()
    {
        return Task.CompletedTask;
    }

    public virtual void Dispose()
    {
        foreach (var x in _disposables)
        {
            x.Dispose();
        }
    }
    
    public virtual Task ReactivateAsync()
    {
        return Task.CompletedTask;
    }
}
