/*
 * Fills an existing Avalonia ResourceDictionary with the theme's shared values: font sizes and
 * other doubles, packed ARGB colors, a corner radius, paddings, and 191 entries whose values are
 * built lazily. PopulateTheme sets up a XAML runtime context rooted at that dictionary and
 * reserves room for 320 entries. It then inserts keys in source order, using IDictionary.Add for
 * values known up front and AddDeferred with a pointer to a static builder for the rest. Every
 * deferred factory receives the one context created at the start; its parent stack is pushed
 * before the inserts and popped after them, and the method ends by completing the context's name
 * scope. Calling it twice on the same dictionary would reach keys that already exist, which
 * IDictionary.Add rejects with an exception. Warning CS1591, about missing XML documentation on
 * public members, is off for the file and restored at its end.
 */
#pragma warning disable 1591

using Avalonia.Markup.Xaml.XamlIl.Runtime;

namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class AppStyles
    {
        /// <summary>
        /// obj is filled in place and is the only object this method writes entries into; p is the
        /// IServiceProvider given to the context's constructor. The method is marked unsafe only
        /// because it takes &amp;XamlClosure_11.Build_n addresses as managed function pointers,
        /// which C# allows only in an unsafe context; no pointer arithmetic or raw memory access
        /// happens here. Nothing is returned, so callers see the result only through the
        /// dictionary's contents and the completed name scope.
        /// </summary>
        public static unsafe void
          PopulateTheme(
#nullable enable
 global::System.IServiceProvider
#nullable restore
 p
, 
#nullable enable
global::Avalonia.Controls.ResourceDictionary
#nullable restore
 obj
)
        {
            // One context serves the whole method. Its arguments are p, an object array holding
            // AppStyles.ThemeNamespaceInfo.Singleton as an extra service object, and the avares
            // URI of the theme file, which becomes the base for resolving any relative URI met
            // while values are built. Each AddDeferred call below passes this same instance to its
            // factory, so changing the constructor arguments here affects every deferred entry at
            // once.
            XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary> context = new XamlIlContext.Context<global::Avalonia.Controls.ResourceDictionary>(p, new object[] { AppStyles.ThemeNamespaceInfo.Singleton }, "avares://Notepan/Styles/Theme.axaml");
            // The dictionary is populated in place rather than constructed here, so the root
            // object reported by the context is the caller's obj; anything that later asks this
            // context for its root receives this same dictionary.
            context.RootObject = obj;
            // IntermediateRoot names the same object because nothing is wrapped around the
            // dictionary while it is filled; keeping both fields equal means either way of
            // reaching the root yields the dictionary.
            context.IntermediateRoot = obj;
            // root is only a typed alias of obj, used for the parent push just below and for the
            // StyledElement test at the end; ResourceDictionary is a class, so this copies a
            // reference, not the dictionary.
            global::Avalonia.Controls.ResourceDictionary root = obj;
            // Pushing the dictionary makes it the current parent on the context's stack for the
            // whole run of inserts. The matching PopParent sits after the last Add, so every
            // factory is created while this parent is on the stack; removing either call, or
            // returning early between them, would leave the stack unbalanced.
            context.PushParent(root);
            // obj already has the static type ResourceDictionary, so this as-cast never yields
            // null for a non-null argument; the check that follows only screens out a null obj.
            var ctrl = obj as global::Avalonia.Controls.ResourceDictionary;
            if (ctrl != null)
            {
                // 320 is exactly the number of entries this method adds: 191 AddDeferred calls,
                // Build_1 through Build_191, plus 129 direct Add calls. The reservation is added
                // to the current Count, so a dictionary already holding 10 entries is sized for
                // 330 and the inserts below need not regrow the table part way through. It is a
                // sizing hint only: adding or removing entries without changing 320 still works,
                // with at most an extra regrowth.
                ctrl.EnsureCapacity(ctrl.Count + 320);
            }
            // AddDeferred registers the key "Regular" now but not its value. The factory pairs the
            // address of the static method XamlClosure_11.Build_1, cast to nint, with context; the
            // builder runs only when the key is first retrieved, and Avalonia's ResourceDictionary
            // then stores the built value in place of the deferred entry, so later lookups reuse
            // it. Keys that are never looked up never run their builder, and an exception from a
            // builder surfaces at that first lookup rather than during PopulateTheme.
            obj.AddDeferred(
                (object)"Regular"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_1, context));
            // Builders are numbered in source order, one per deferred key, so this key takes
            // Build_2 and the numbers climb by one down the method. Each key must keep pointing at
            // its own builder: wiring a key to a neighbouring number would not fail here but would
            // make that key return the value meant for another key.
            obj.AddDeferred(
                (object)"Fa"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_2, context));
            // Registration order of deferred keys has no effect on when they are built: FaLight's
            // builder, Build_3, runs on its own first lookup whether or not Fa has been looked up
            // yet.
            obj.AddDeferred(
                (object)"FaLight"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_3, context));
            // FaSolid uses Build_4. Since nothing is built at registration, a failing builder for
            // one of these keys does not stop the remaining keys from being registered.
            obj.AddDeferred(
                (object)"FaSolid"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_4, context));
            // FaBrands, with Build_5, is the last deferred key before the first eager entries;
            // from here the method alternates between blocks of IDictionary.Add calls and runs of
            // AddDeferred calls.
            obj.AddDeferred(
                (object)"FaBrands"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_5, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"h1"
            , (object)(double)36.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"VerySmall"
            , (object)(double)11.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Small"
            , (object)(double)15.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Medium"
            , (object)(double)17.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Medium+"
            , (object)(double)18.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Large"
            , (object)(double)21.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"ExtraLarge"
            , (object)(double)25.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"XXLarge"
            , (object)(double)32.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"XXXLarge"
            , (object)(double)38.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Neutral50Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294638330u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Neutral100Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294243573u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Neutral150Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4293914608u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Neutral200Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4293190887u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Neutral300Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4292138200u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Neutral400Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4288782762u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Neutral500Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4285624698u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Neutral600Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4283585115u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Neutral700Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4282335046u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Neutral800Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4280756010u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Neutral900Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4279769115u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Neutral950Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4278782219u));
            // The nine eager entries above hold plain size numbers, from VerySmall at 11 up to
            // XXXLarge at 38, with h1 at 36. Each literal is cast to double before boxing because
            // a boxed value can only be unboxed to its exact type: a consumer doing (double)value
            // on a boxed int 36 would throw InvalidCastException. Neutral50 is the first deferred
            // key after the twelve Neutral...Color entries and uses Build_6, since Build_1 through
            // Build_5 went to the five keys at the top.
            obj.AddDeferred(
                (object)"Neutral50"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_6, context));
            // Each Neutral...Color value above is an Avalonia Color created with Color.FromUInt32,
            // which reads the number as packed ARGB with alpha in the highest byte; that struct is
            // boxed and stored at once, unlike the deferred key here. Color keys carry a Color
            // suffix and deferred keys drop it, so Neutral100Color and Neutral100 are two separate
            // entries looked up independently.
            obj.AddDeferred(
                (object)"Neutral100"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_7, context));
            obj.AddDeferred(
                (object)"Neutral150"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_8, context));
            obj.AddDeferred(
                (object)"Neutral200"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_9, context));
            obj.AddDeferred(
                (object)"Neutral300"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_10, context));
            obj.AddDeferred(
                (object)"Neutral400"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_11, context));
            obj.AddDeferred(
                (object)"Neutral500"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_12, context));
            obj.AddDeferred(
                (object)"Neutral600"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_13, context));
            obj.AddDeferred(
                (object)"Neutral700"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_14, context));
            obj.AddDeferred(
                (object)"Neutral800"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_15, context));
            obj.AddDeferred(
                (object)"Neutral900"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_16, context));
            // Neutral950 closes the family with Build_17. The family runs 50, 100, 150, then 200
            // to 900 in steps of 100, then 950, twelve steps in all, which is why twelve Color
            // entries and twelve deferred keys appear.
            obj.AddDeferred(
                (object)"Neutral950"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_17, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven50Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294572538u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven100Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294178038u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven150Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4293849074u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven200Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4293257195u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven250Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4292665316u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven300Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4291941851u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven400Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4288455343u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven500Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4285692040u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven600Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4282929504u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven700Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4281811025u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven800Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4280100404u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven900Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4279310119u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Raven950Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4278388498u));
            // Raven has thirteen steps, one more than Neutral, because it adds a 250 step between
            // 200 and 300; its thirteen Color entries above are matched by thirteen deferred keys
            // using Build_18 through Build_30 in the same order.
            obj.AddDeferred(
                (object)"Raven50"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_18, context));
            obj.AddDeferred(
                (object)"Raven100"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_19, context));
            obj.AddDeferred(
                (object)"Raven150"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_20, context));
            obj.AddDeferred(
                (object)"Raven200"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_21, context));
            // Raven250 is the step only this family has; no GreyBlue250 or Neutral250 key is added
            // by this method, so a lookup of either would not find an entry from here.
            obj.AddDeferred(
                (object)"Raven250"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_22, context));
            obj.AddDeferred(
                (object)"Raven300"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_23, context));
            obj.AddDeferred(
                (object)"Raven400"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_24, context));
            obj.AddDeferred(
                (object)"Raven500"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_25, context));
            obj.AddDeferred(
                (object)"Raven600"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_26, context));
            obj.AddDeferred(
                (object)"Raven700"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_27, context));
            obj.AddDeferred(
                (object)"Raven800"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_28, context));
            obj.AddDeferred(
                (object)"Raven900"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_29, context));
            obj.AddDeferred(
                (object)"Raven950"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_30, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"GreyBlue50Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294375417u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"GreyBlue100Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4293060078u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"GreyBlue200Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4291810530u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"GreyBlue300Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4289969104u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"GreyBlue400Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4287930812u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"GreyBlue500Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4285563038u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"GreyBlue600Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4284115594u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"GreyBlue700Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4283259772u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"GreyBlue800Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4282337893u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"GreyBlue900Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4281811029u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"GreyBlue950Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4281415753u));
            // GreyBlue has eleven steps, 50, then 100 to 900 in hundreds, then 950, with no 150
            // step; its deferred keys take Build_31 through Build_41.
            obj.AddDeferred(
                (object)"GreyBlue50"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_31, context));
            obj.AddDeferred(
                (object)"GreyBlue100"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_32, context));
            obj.AddDeferred(
                (object)"GreyBlue200"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_33, context));
            obj.AddDeferred(
                (object)"GreyBlue300"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_34, context));
            obj.AddDeferred(
                (object)"GreyBlue400"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_35, context));
            obj.AddDeferred(
                (object)"GreyBlue500"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_36, context));
            obj.AddDeferred(
                (object)"GreyBlue600"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_37, context));
            obj.AddDeferred(
                (object)"GreyBlue700"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_38, context));
            obj.AddDeferred(
                (object)"GreyBlue800"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_39, context));
            obj.AddDeferred(
                (object)"GreyBlue900"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_40, context));
            obj.AddDeferred(
                (object)"GreyBlue950"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_41, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Beige25Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294703606u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Beige50Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294505453u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Beige100Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294307555u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Beige200Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4293845713u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Beige300Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4292790188u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Beige400Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4291402606u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Beige500Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4290609746u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Beige600Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4289752646u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Beige700Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4287780924u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Beige800Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4285942070u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Beige900Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4284497198u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Beige950Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4281540119u));
            // Beige begins with a 25 step below 50, giving it twelve steps without a 150; its
            // deferred keys take Build_42 through Build_53, with Beige25 first.
            obj.AddDeferred(
                (object)"Beige25"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_42, context));
            obj.AddDeferred(
                (object)"Beige50"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_43, context));
            obj.AddDeferred(
                (object)"Beige100"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_44, context));
            obj.AddDeferred(
                (object)"Beige200"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_45, context));
            obj.AddDeferred(
                (object)"Beige300"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_46, context));
            obj.AddDeferred(
                (object)"Beige400"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_47, context));
            obj.AddDeferred(
                (object)"Beige500"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_48, context));
            obj.AddDeferred(
                (object)"Beige600"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_49, context));
            obj.AddDeferred(
                (object)"Beige700"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_50, context));
            obj.AddDeferred(
                (object)"Beige800"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_51, context));
            obj.AddDeferred(
                (object)"Beige900"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_52, context));
            obj.AddDeferred(
                (object)"Beige950"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_53, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Blue50Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294309626u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Blue100Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4293520629u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Blue200Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4291746025u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Blue300Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4288984789u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Blue400Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4285763517u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Blue500Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4285105592u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Blue600Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4283527846u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Blue700Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4282276235u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Blue800Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4281550961u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Blue900Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4281155167u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Blue950Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4281088340u));
            // Blue uses the eleven-step scale from 50 to 950, like GreyBlue; Blue50 through
            // Blue950 take Build_54 through Build_64.
            obj.AddDeferred(
                (object)"Blue50"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_54, context));
            obj.AddDeferred(
                (object)"Blue100"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_55, context));
            obj.AddDeferred(
                (object)"Blue200"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_56, context));
            obj.AddDeferred(
                (object)"Blue300"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_57, context));
            obj.AddDeferred(
                (object)"Blue400"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_58, context));
            obj.AddDeferred(
                (object)"Blue500"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_59, context));
            obj.AddDeferred(
                (object)"Blue600"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_60, context));
            obj.AddDeferred(
                (object)"Blue700"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_61, context));
            obj.AddDeferred(
                (object)"Blue800"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_62, context));
            obj.AddDeferred(
                (object)"Blue900"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_63, context));
            obj.AddDeferred(
                (object)"Blue950"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_64, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Orange50Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294900204u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Orange100Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294634955u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Orange200Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294302354u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Orange300Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4293441637u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Orange400Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4292580919u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Orange500Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4291790886u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Orange600Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4290338854u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Orange700Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4288300579u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Orange800Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4286461986u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Orange900Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4285017887u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Orange950Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4282062605u));
            // Orange keys take Build_65 through Build_75 over the same eleven steps; the
            // Orange...Color entries above are their eager Color counterparts.
            obj.AddDeferred(
                (object)"Orange50"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_65, context));
            obj.AddDeferred(
                (object)"Orange100"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_66, context));
            obj.AddDeferred(
                (object)"Orange200"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_67, context));
            obj.AddDeferred(
                (object)"Orange300"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_68, context));
            obj.AddDeferred(
                (object)"Orange400"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_69, context));
            obj.AddDeferred(
                (object)"Orange500"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_70, context));
            obj.AddDeferred(
                (object)"Orange600"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_71, context));
            obj.AddDeferred(
                (object)"Orange700"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_72, context));
            obj.AddDeferred(
                (object)"Orange800"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_73, context));
            obj.AddDeferred(
                (object)"Orange900"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_74, context));
            obj.AddDeferred(
                (object)"Orange950"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_75, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Green50Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294179053u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Green100Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4293193688u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Green200Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4291551414u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Green300Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4289448843u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Green400Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4287411813u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Green500Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4285438791u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Green600Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4284187706u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Green700Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4282539565u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Green800Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4281814056u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Green900Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4281418277u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Green950Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4279706384u));
            // Green keys take Build_76 through Build_86, again eleven steps in the order of the
            // Green...Color entries above.
            obj.AddDeferred(
                (object)"Green50"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_76, context));
            obj.AddDeferred(
                (object)"Green100"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_77, context));
            obj.AddDeferred(
                (object)"Green200"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_78, context));
            obj.AddDeferred(
                (object)"Green300"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_79, context));
            obj.AddDeferred(
                (object)"Green400"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_80, context));
            obj.AddDeferred(
                (object)"Green500"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_81, context));
            obj.AddDeferred(
                (object)"Green600"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_82, context));
            obj.AddDeferred(
                (object)"Green700"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_83, context));
            obj.AddDeferred(
                (object)"Green800"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_84, context));
            obj.AddDeferred(
                (object)"Green900"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_85, context));
            obj.AddDeferred(
                (object)"Green950"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_86, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Red50Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294833395u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Red100Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294698725u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Red200Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294562511u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Red300Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4294226349u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Red400Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4293625214u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Red500Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4292302672u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Red600Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4291444277u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Red700Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4289344299u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Red800Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4287442215u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Red900Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4285934374u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"Red950Color"
            , (object)global::Avalonia.Media.Color.FromUInt32(4282323728u));
            // Red keys take Build_87 through Build_97, the last palette family; after Red950 the
            // keys switch from palette steps to named roles such as gradients, accents and control
            // states.
            obj.AddDeferred(
                (object)"Red50"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_87, context));
            obj.AddDeferred(
                (object)"Red100"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_88, context));
            obj.AddDeferred(
                (object)"Red200"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_89, context));
            obj.AddDeferred(
                (object)"Red300"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_90, context));
            obj.AddDeferred(
                (object)"Red400"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_91, context));
            obj.AddDeferred(
                (object)"Red500"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_92, context));
            obj.AddDeferred(
                (object)"Red600"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_93, context));
            obj.AddDeferred(
                (object)"Red700"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_94, context));
            obj.AddDeferred(
                (object)"Red800"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_95, context));
            obj.AddDeferred(
                (object)"Red900"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_96, context));
            obj.AddDeferred(
                (object)"Red950"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_97, context));
            // VerticalLightBlueGradient and the next key, GreyBlueGradient, use Build_98 and
            // Build_99. Whatever other resources their builders look up are resolved when a
            // builder runs, not at this registration, so the order in which keys are registered
            // here does not decide whether such a lookup succeeds.
            obj.AddDeferred(
                (object)"VerticalLightBlueGradient"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_98, context));
            obj.AddDeferred(
                (object)"GreyBlueGradient"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_99, context));
            // The four AccentN keys use Build_100 through Build_103; they are separate from the
            // plain Accent key registered a few lines down, and this method adds no Color
            // counterpart for any Accent key.
            obj.AddDeferred(
                (object)"Accent50"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_100, context));
            obj.AddDeferred(
                (object)"Accent100"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_101, context));
            obj.AddDeferred(
                (object)"Accent200"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_102, context));
            obj.AddDeferred(
                (object)"Accent300"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_103, context));
            // String keys match by ordinary string equality, which is case-sensitive, so the
            // lowercase o in "Pointerover" here must be matched exactly; the MenuFlyout keys
            // further down spell "PointerOver" with a capital O, and the two spellings are
            // different keys.
            obj.AddDeferred(
                (object)"ControlBackgroundPointerover"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_104, context));
            obj.AddDeferred(
                (object)"ControlBorderBrushPointerover"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_105, context));
            obj.AddDeferred(
                (object)"ControlForegroundPointerover"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_106, context));
            // Accent, with Build_107, is a key of its own; a lookup of "Accent" never falls
            // through to Accent50 or any other numbered key.
            obj.AddDeferred(
                (object)"Accent"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_107, context));
            obj.AddDeferred(
                (object)"AccentPointerover"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_108, context));
            obj.AddDeferred(
                (object)"AccentSemiTransparent"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_109, context));
            // ControlForeground, ControlForegroundLight and ControlForegroundLighter are three
            // independent keys using Build_110 to Build_112; they share a prefix only, and
            // changing one builder leaves the other two untouched.
            obj.AddDeferred(
                (object)"ControlForeground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_110, context));
            obj.AddDeferred(
                (object)"ControlForegroundLight"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_111, context));
            obj.AddDeferred(
                (object)"ControlForegroundLighter"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_112, context));
            // WatermarkForeground uses Build_113 and is independent of the ControlForeground keys
            // just above it.
            obj.AddDeferred(
                (object)"WatermarkForeground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_113, context));
            obj.AddDeferred(
                (object)"ControlBorderBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_114, context));
            // ControlItemPointerover and ControlItemSelected, Build_115 and Build_116, are
            // distinct from the later ItemBackgroundPointerover and ItemBackgroundSelected keys;
            // the two pairs have separate builders.
            obj.AddDeferred(
                (object)"ControlItemPointerover"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_115, context));
            obj.AddDeferred(
                (object)"ControlItemSelected"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_116, context));
            // BlueSelectionBrush, Build_117, is not part of the Blue palette family: it is its own
            // key with its own builder, so editing the Blue...Color entries above changes it only
            // if its builder refers to them.
            obj.AddDeferred(
                (object)"BlueSelectionBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_117, context));
            // Avalonia resource lookups return the first match found while walking outward from
            // the requesting element, so a key here that shares its name with one defined by a
            // theme loaded alongside, as this one and the MenuFlyout keys below may, takes effect
            // for elements that reach this dictionary first.
            obj.AddDeferred(
                (object)"SystemControlErrorTextForegroundBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_118, context));
            // ErrorBrush has its own builder, Build_119, separate from the key just above, so the
            // two entries can hold different values.
            obj.AddDeferred(
                (object)"ErrorBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_119, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"ControlCornerRadius"
            , (object)new global::Avalonia.CornerRadius((double)8.0, (double)8.0, (double)8.0, (double)8.0));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"ItemPadding"
            , (object)new global::Avalonia.Thickness((double)16.0, (double)16.0, (double)16.0, (double)16.0));
            // The two eager entries above are layout structs. CornerRadius takes its radii in the
            // order top-left, top-right, bottom-right, bottom-left, all 8 here; Thickness takes
            // left, top, right, bottom, so ItemPadding adds 16 on every side, 32 in total across
            // the width and 32 across the height. Both are boxed as their struct types and must be
            // read back as those types.
            obj.AddDeferred(
                (object)"ItemBackgroundPointerover"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_120, context));
            obj.AddDeferred(
                (object)"ItemBackgroundSelected"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_121, context));
            obj.AddDeferred(
                (object)"ItemBorderBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_122, context));
            obj.AddDeferred(
                (object)"ItemCheckBoxPointerover"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_123, context));
            obj.AddDeferred(
                (object)"FreeBadgeBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_124, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"TitleBarHeight"
            , (object)(double)42.0);
            // TitleBarHeight above is the double 42.0, stored eagerly like the font sizes; the
            // three TitleBarBackground keys that follow use Build_125 to Build_127 and name a
            // normal, a pointer-over and a selected state.
            obj.AddDeferred(
                (object)"TitleBarBackground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_125, context));
            obj.AddDeferred(
                (object)"TitleBarBackgroundPointerover"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_126, context));
            obj.AddDeferred(
                (object)"TitleBarBackgroundSelected"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_127, context));
            // The six HomeMenu keys, Build_128 through Build_133, pair a background and a
            // foreground for each of three states: normal, pointer-over and selected. Here the
            // state word comes before Background or Foreground, unlike the TitleBar and SideMenu
            // keys where it comes after, and a lookup must use this exact order.
            obj.AddDeferred(
                (object)"HomeMenuBackground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_128, context));
            obj.AddDeferred(
                (object)"HomeMenuPointeroverBackground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_129, context));
            obj.AddDeferred(
                (object)"HomeMenuSelectedBackground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_130, context));
            obj.AddDeferred(
                (object)"HomeMenuForeground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_131, context));
            obj.AddDeferred(
                (object)"HomeMenuPointeroverForeground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_132, context));
            obj.AddDeferred(
                (object)"HomeMenuSelectedForeground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_133, context));
            // PlusButtonForeground and PlusButtonPointeroverForeground use Build_134 and
            // Build_135; this pair has no selected-state key.
            obj.AddDeferred(
                (object)"PlusButtonForeground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_134, context));
            obj.AddDeferred(
                (object)"PlusButtonPointeroverForeground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_135, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"SideMenuWidth"
            , (object)(double)280.0);
            // SideMenuWidth above is the eager double 280.0, unlike the eight SideMenu keys that
            // follow, which are deferred and use Build_136 through Build_143.
            obj.AddDeferred(
                (object)"SideMenuBorderBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_136, context));
            obj.AddDeferred(
                (object)"SideMenuBackground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_137, context));
            obj.AddDeferred(
                (object)"SideMenuBackgroundPointerover"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_138, context));
            obj.AddDeferred(
                (object)"SideMenuBackgroundSelected"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_139, context));
            obj.AddDeferred(
                (object)"SideMenuForeground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_140, context));
            obj.AddDeferred(
                (object)"SideMenuForegroundLight"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_141, context));
            obj.AddDeferred(
                (object)"SideMenuHeaderForeground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_142, context));
            obj.AddDeferred(
                (object)"SideMenuAccent"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_143, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"ToolbarDisabledOpacity"
            , (object)(double)0.85);
            // ToolbarDisabledOpacity above is the double 0.85; Avalonia reads opacity on a 0 to 1
            // scale, so 0.85 leaves an element at 85 percent of full opacity. This key is spelled
            // pseudoWhite with a lowercase first letter, and because key matching is
            // case-sensitive, a lookup of "PseudoWhite" would not find it.
            obj.AddDeferred(
                (object)"pseudoWhite"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_144, context));
            // ToolbarForeground and ToolbarSecondaryForeground, Build_145 and Build_146, are
            // deferred, whereas ToolbarFontSize near the end is an eager double, so the toolbar
            // keys are split between the two kinds of entry.
            obj.AddDeferred(
                (object)"ToolbarForeground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_145, context));
            obj.AddDeferred(
                (object)"ToolbarSecondaryForeground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_146, context));
            obj.AddDeferred(
                (object)"ToolbarBackgroundPointerover"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_147, context));
            // The three EditorSideMenu keys, Build_148 to Build_150, are distinct from the
            // SideMenu keys above despite the shared endings; SideMenuBorderBrush and
            // EditorSideMenuBorderBrush can hold different values.
            obj.AddDeferred(
                (object)"EditorSideMenuContentBackground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_148, context));
            obj.AddDeferred(
                (object)"EditorSideMenuItemsBackground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_149, context));
            obj.AddDeferred(
                (object)"EditorSideMenuBorderBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_150, context));
            obj.AddDeferred(
                (object)"ChordChartAltBackground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_151, context));
            obj.AddDeferred(
                (object)"ChordChartBorderBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_152, context));
            // HandpanColorBrush uses Build_153; HandpanWindowFontSize near the end is an eager
            // double, so the two Handpan keys differ in how and when their values are created.
            obj.AddDeferred(
                (object)"HandpanColorBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_153, context));
            // The hand keys come in pairs, a normal and a Light key for each side: LeftHandBrush
            // and LeftHandLightBrush use Build_154 and Build_155, RightHandBrush and
            // RightHandLightBrush use Build_156 and Build_157.
            obj.AddDeferred(
                (object)"LeftHandBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_154, context));
            obj.AddDeferred(
                (object)"LeftHandLightBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_155, context));
            obj.AddDeferred(
                (object)"RightHandBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_156, context));
            obj.AddDeferred(
                (object)"RightHandLightBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_157, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"LeftHandHalo"
            , (object)global::Avalonia.Media.Color.FromUInt32(2286186415u));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"RightHandHalo"
            , (object)global::Avalonia.Media.Color.FromUInt32(2298121730u));
            // The LeftHandHalo and RightHandHalo entries above are stored eagerly as Color values,
            // not deferred like the hand keys before them; their names carry no Brush suffix and a
            // consumer reads them back as Color structs.
            obj.AddDeferred(
                (object)"CursorBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_158, context));
            obj.AddDeferred(
                (object)"TablatureSelectionBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_159, context));
            obj.AddDeferred(
                (object)"SelectedCellBorderPen"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_160, context));
            // The NoteBackground keys cover five hues, Orange, Blue, Green, Red and Grey, each in
            // a normal and a Light form, ten keys using Build_161 through Build_170; the
            // NoteForeground keys that follow cover the same five hues in a normal form only, with
            // Build_171 through Build_175.
            obj.AddDeferred(
                (object)"NoteBackgroundOrange"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_161, context));
            obj.AddDeferred(
                (object)"NoteBackgroundBlue"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_162, context));
            obj.AddDeferred(
                (object)"NoteBackgroundGreen"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_163, context));
            obj.AddDeferred(
                (object)"NoteBackgroundRed"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_164, context));
            obj.AddDeferred(
                (object)"NoteBackgroundGrey"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_165, context));
            obj.AddDeferred(
                (object)"NoteBackgroundLightOrange"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_166, context));
            obj.AddDeferred(
                (object)"NoteBackgroundLightBlue"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_167, context));
            obj.AddDeferred(
                (object)"NoteBackgroundLightGreen"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_168, context));
            obj.AddDeferred(
                (object)"NoteBackgroundLightRed"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_169, context));
            obj.AddDeferred(
                (object)"NoteBackgroundLightGrey"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_170, context));
            obj.AddDeferred(
                (object)"NoteForegroundOrange"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_171, context));
            obj.AddDeferred(
                (object)"NoteForegroundBlue"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_172, context));
            obj.AddDeferred(
                (object)"NoteForegroundGreen"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_173, context));
            obj.AddDeferred(
                (object)"NoteForegroundRed"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_174, context));
            obj.AddDeferred(
                (object)"NoteForegroundGrey"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_175, context));
            // The MenuFlyout keys use Build_176 through Build_190 and spell PointerOver with a
            // capital O. They cover item backgrounds, item foregrounds, accelerator text and the
            // sub-item chevron in pointer-over and pressed states, the chevron also while its
            // sub-menu is open, the presenter's background and border, and disabled forms of the
            // foreground, accelerator text and chevron.
            obj.AddDeferred(
                (object)"MenuFlyoutItemBackgroundPointerOver"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_176, context));
            obj.AddDeferred(
                (object)"MenuFlyoutItemBackgroundPressed"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_177, context));
            obj.AddDeferred(
                (object)"MenuFlyoutItemForegroundPointerOver"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_178, context));
            obj.AddDeferred(
                (object)"MenuFlyoutItemForegroundPressed"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_179, context));
            // This key and the next, each over fifty characters long, must be matched character
            // for character by any lookup; resource keys are found by whole-key equality, not by
            // prefix.
            obj.AddDeferred(
                (object)"MenuFlyoutItemKeyboardAcceleratorTextForegroundPointerOver"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_180, context));
            obj.AddDeferred(
                (object)"MenuFlyoutItemKeyboardAcceleratorTextForegroundPressed"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_181, context));
            obj.AddDeferred(
                (object)"MenuFlyoutSubItemChevron"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_182, context));
            obj.AddDeferred(
                (object)"MenuFlyoutSubItemChevronPointerOver"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_183, context));
            obj.AddDeferred(
                (object)"MenuFlyoutSubItemChevronPressed"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_184, context));
            obj.AddDeferred(
                (object)"MenuFlyoutSubItemChevronSubMenuOpened"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_185, context));
            // MenuFlyoutPresenterBackground and MenuFlyoutPresenterBorderBrush, Build_186 and
            // Build_187, sit between the enabled and disabled item keys; that position has no
            // effect, since deferred entries do not depend on registration order.
            obj.AddDeferred(
                (object)"MenuFlyoutPresenterBackground"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_186, context));
            obj.AddDeferred(
                (object)"MenuFlyoutPresenterBorderBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_187, context));
            // The three Disabled keys, Build_188 to Build_190, finish the MenuFlyout group; the
            // two Thickness paddings and the VeryLightBlue Color that follow are eager values.
            obj.AddDeferred(
                (object)"MenuFlyoutItemForegroundDisabled"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_188, context));
            obj.AddDeferred(
                (object)"MenuFlyoutItemKeyboardAcceleratorTextForegroundDisabled"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_189, context));
            obj.AddDeferred(
                (object)"MenuFlyoutSubItemChevronDisabled"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_190, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"MenuFlyoutItemThemePaddingNarrow"
            , (object)new global::Avalonia.Thickness((double)11.0, (double)4.0, (double)11.0, (double)4.0));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"MenuFlyoutItemThemePadding"
            , (object)new global::Avalonia.Thickness((double)11.0, (double)4.0, (double)11.0, (double)4.0));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"VeryLightBlue"
            , (object)global::Avalonia.Media.Color.FromUInt32(4293588478u));
            // The two padding entries above hold identical Thickness values, 11 left and right and
            // 4 top and bottom, yet are separate boxed structs, so changing one literal leaves the
            // other key unchanged. VeryLightBlue above is an eager Color; VeryLightBlueBrush is
            // the last deferred key and uses Build_191, the highest builder number in the method.
            obj.AddDeferred(
                (object)"VeryLightBlueBrush"
            , XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)(delegate* managed<global::System.IServiceProvider, object>)&XamlClosure_11.Build_191, context));
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"XS"
            , (object)(double)11.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"XS+"
            , (object)(double)12.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"S"
            , (object)(double)13.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"S+"
            , (object)(double)14.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"M-"
            , (object)(double)14.5);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"M"
            , (object)(double)15.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"M+"
            , (object)(double)15.6);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"L-"
            , (object)(double)16.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"L"
            , (object)(double)17.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"L+"
            , (object)(double)18.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"XL"
            , (object)(double)19.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"XL+"
            , (object)(double)20.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"XXL"
            , (object)(double)21.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"XXL+"
            , (object)(double)22.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"ToolbarFontSize"
            , (object)(double)15.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"MenuItemFontSize"
            , (object)(double)14.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"TooltipFontsize"
            , (object)(double)14.0);
            ((global::System.Collections.Generic.IDictionary<object, object>)obj).Add(
                (object)"HandpanWindowFontSize"
            , (object)(double)19.0);
            // The size block above stores fourteen stepped values from XS at 11 to XXL+ at 22,
            // including the fractional 14.5 for M- and 15.6 for M+, followed by four named sizes.
            // Some repeat other keys, such as XS and VerySmall both at 11, but each is an
            // independent entry. TooltipFontsize ends in a lowercase s and must be looked up that
            // way. Popping here balances the push made before the first insert.
            context.PopParent();
            // styledRoot receives the root only if it is a StyledElement; the assignment inside
            // the condition below both tests the type and captures the cast result in one step.
            global::Avalonia.StyledElement styledRoot;
            // SetNameScope takes a StyledElement, so for a root of any other type the as-cast
            // yields null and no scope is attached; whether the branch runs depends on the root's
            // class hierarchy, not on the dictionary's contents.
            if ((object)(styledRoot = (object)root as global::Avalonia.StyledElement) != null) {
                // When the root is a StyledElement, the context's name scope is attached to it, so
                // name lookups that start from the root search this scope.
                global::Avalonia.Controls.NameScope.SetNameScope(styledRoot, context.AvaloniaNameScope);
            }
            // Complete runs whether or not the scope was attached, marking it finished so no
            // further names can be registered in it; it comes last so that every registration made
            // during population lands before the scope closes.
            context.AvaloniaNameScope.Complete();
        }
    }
}
#pragma warning restore 1591
