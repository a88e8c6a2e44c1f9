global using XamlIlContext = CompiledAvaloniaXaml.XamlIlRuntimeContext;
global using XamlIlHelpers = CompiledAvaloniaXaml.XamlIlPropertyHelpers;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.XamlIl.Runtime;

namespace CompiledAvaloniaXaml
{
    /// <summary>
    /// The runtime context the compiled XAML of this assembly works with, under the name
    /// XamlIlContext (see the aliases above; the XAML compiler adds its own
    /// CompiledAvaloniaXaml.XamlIlContext and XamlIlHelpers to every assembly whose .axaml it
    /// compiles, so these two must carry other type names). It is the service provider that
    /// markup extensions and deferred templates read: the parent stack, the object being set and the property it goes
    /// into, the root object, the document URI and the name scope.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class XamlIlRuntimeContext
    {
        public class Context<TTarget> : IServiceProvider, ITypeDescriptorContext, IAvaloniaXamlIlEagerParentStackProvider,
            IProvideValueTarget, IRootObjectProvider, IUriContext
        {
            private readonly IServiceProvider? _sp;
            private readonly object[]? _staticProviders;
            private readonly List<object> _parentsStack = new();
            private IAvaloniaXamlIlEagerParentStackProvider? _parentProvider;
            private bool _parentProviderResolved;

            public object? RootObject;
            public object? IntermediateRoot;
            public object? ProvideTargetProperty;
            public INameScope AvaloniaNameScope;

            public Context(IServiceProvider? sp, object[]? staticProviders, string? baseUri)
            {
                _sp = sp;
                _staticProviders = staticProviders;
                if (!string.IsNullOrEmpty(baseUri))
                    BaseUri = new Uri(baseUri);
                // A context made for deferred content starts from the root and the name scope of
                // the document the content was declared in.
                if (sp?.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider rootProvider)
                {
                    RootObject = rootProvider.RootObject;
                    IntermediateRoot = rootProvider.IntermediateRootObject;
                }
                AvaloniaNameScope = sp?.GetService(typeof(INameScope)) as INameScope ?? new NameScope();
            }

            public void PushParent(object parent) => _parentsStack.Add(parent);

            public void PopParent() => _parentsStack.RemoveAt(_parentsStack.Count - 1);

            public object? GetService(Type serviceType)
            {
                if (serviceType == typeof(INameScope))
                    return AvaloniaNameScope;
                if (serviceType == typeof(IAvaloniaXamlIlParentStackProvider)
                    || serviceType == typeof(IAvaloniaXamlIlEagerParentStackProvider)
                    || serviceType == typeof(IProvideValueTarget)
                    || serviceType == typeof(IRootObjectProvider)
                    || serviceType == typeof(IUriContext)
                    || serviceType == typeof(ITypeDescriptorContext))
                    return this;
                if (_staticProviders != null)
                {
                    foreach (var provider in _staticProviders)
                    {
                        if (serviceType.IsInstanceOfType(provider))
                            return provider;
                    }
                }
                return _sp?.GetService(serviceType);
            }

            // The innermost parent comes first, then the parents of the document this one is
            // nested in (an application, or the place deferred content was declared).
            public IEnumerable<object> Parents
            {
                get
                {
                    for (var i = _parentsStack.Count - 1; i >= 0; i--)
                        yield return _parentsStack[i];
                    if (ParentProvider != null)
                    {
                        foreach (var parent in ParentProvider.Parents)
                            yield return parent;
                    }
                }
            }

            public IReadOnlyList<object> DirectParentsStack => _parentsStack;

            public IAvaloniaXamlIlEagerParentStackProvider? ParentProvider
            {
                get
                {
                    if (!_parentProviderResolved)
                    {
                        if (_sp?.GetService(typeof(IAvaloniaXamlIlParentStackProvider)) is IAvaloniaXamlIlParentStackProvider parent)
                            _parentProvider = XamlIlRuntimeHelpers.AsEagerParentStackProvider(parent);
                        _parentProviderResolved = true;
                    }
                    return _parentProvider;
                }
            }

            // The object being set up is the one on top of the parent stack.
            public object? TargetObject => _parentsStack.Count > 0 ? _parentsStack[_parentsStack.Count - 1] : null;

            public object? TargetProperty => ProvideTargetProperty;

            object IRootObjectProvider.RootObject => RootObject!;

            public object IntermediateRootObject => IntermediateRoot!;

            public Uri? BaseUri { get; set; }

            public IContainer? Container => null;

            public object? Instance => TargetObject;

            public PropertyDescriptor? PropertyDescriptor => null;

            public void OnComponentChanged()
            {
            }

            public bool OnComponentChanging() => false;
        }
    }
}
