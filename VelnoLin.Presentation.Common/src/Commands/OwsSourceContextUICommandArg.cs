namespace VelnoLin.Presentation.Common.Contracts.Commands
{
    /// <summary>
    /// Argument of a view command raised from an element: the element that raised it
    /// (<see cref="Sender"/>) and the view model it stands for (<see cref="SourceContext"/>).
    /// </summary>
    public class OwsSourceContextUICommandArg
    {
        public OwsSourceContextUICommandArg(object sender, object sourceContext)
        {
            Sender = sender;
            UntypedSourceContext = sourceContext;
        }

        public object Sender { get; }

        public object UntypedSourceContext { get; }
    }

    /// <summary>An <see cref="OwsSourceContextUICommandArg"/> with a typed source context.</summary>
    public class OwsSourceContextUICommandArg<TSourceContext> : OwsSourceContextUICommandArg
    {
        /// <summary>An argument raised by code rather than by an element: there is no sender.</summary>
        public OwsSourceContextUICommandArg(TSourceContext sourceContext)
            : this(null, sourceContext)
        {
        }

        public OwsSourceContextUICommandArg(object sender, TSourceContext sourceContext)
            : base(sender, sourceContext)
        {
            SourceContext = sourceContext;
        }

        public TSourceContext SourceContext { get; }
    }

    /// <summary>An <see cref="OwsSourceContextUICommandArg{TSourceContext}"/> with a command parameter.</summary>
    public class OwsSourceContextUICommandArg<TSourceContext, TParameter> : OwsSourceContextUICommandArg<TSourceContext>
    {
        public OwsSourceContextUICommandArg(object sender, TSourceContext sourceContext, TParameter parameter)
            : base(sender, sourceContext)
        {
            Parameter = parameter;
        }

        public TParameter Parameter { get; }
    }

    /// <summary>A source context argument that also names the source the action came from (for example the dragged element).</summary>
    public class OwsSourceContextSourceCommandArg<TSourceContext, TSource> : OwsSourceContextUICommandArg<TSourceContext>
    {
        public OwsSourceContextSourceCommandArg(object sender, TSourceContext sourceContext, TSource source)
            : base(sender, sourceContext)
        {
            Source = source;
        }

        public TSource Source { get; }
    }

    /// <summary>A source context argument with a source and a command parameter.</summary>
    public class OwsSourceContextSourceCommandArg<TSourceContext, TSource, TParameter> : OwsSourceContextUICommandArg<TSourceContext, TParameter>
    {
        public OwsSourceContextSourceCommandArg(object sender, TSourceContext sourceContext, TSource source, TParameter parameter)
            : base(sender, sourceContext, parameter)
        {
            Source = source;
        }

        public TSource Source { get; }
    }

    /// <summary>Argument of a command raised when a <typeparamref name="TSource"/> is dropped on a <typeparamref name="TSourceContext"/>.</summary>
    public class OwsSourceContextCommandArgs<TSourceContext, TSource> : OwsSourceContextSourceCommandArg<TSourceContext, TSource>
    {
        public OwsSourceContextCommandArgs(object sender, TSourceContext sourceContext, TSource source)
            : base(sender, sourceContext, source)
        {
        }
    }
}
