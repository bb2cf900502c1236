using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.Imaging3D.LayoutProviders
{
    /// <summary>
    /// Represents a component which creates instances of <see cref="IImaging3DLayoutProvider{T}"/> 
    /// based on the specified <see cref="Imaging3DLayoutModus"/>.
    /// </summary>
    public class Imaging3DLayoutProviderFactory
    {
        /// <summary>
        /// flyweight design pattern
        /// </summary>
        private static readonly IDictionary<Imaging3DLayoutModus, Func<ISidexisMediaFrameFactory, ISplineComputationFactory, ILoggerService, IOwsCategorizedConfiguration, IImaging3DLayoutProvider<IImaging3DLayout>>> _configuration = new Dictionary<Imaging3DLayoutModus, Func<ISidexisMediaFrameFactory, ISplineComputationFactory, ILoggerService, IOwsCategorizedConfiguration, IImaging3DLayoutProvider<IImaging3DLayout>>>
            {
                {Imaging3DLayoutModus.LeftLat, (factory, splineFactory, loggerService, configuration) => new CephLayoutProvider(factory, loggerService, configuration, VelnoLin.Tools.Extensions.Media.OrientedRectangle.Coronal, VelnoLin.Tools.Extensions.Media.OrientedRectangle.Sagittal)},
                {Imaging3DLayoutModus.RightLat, (factory, splineFactory, loggerService, configuration) => new CephLayoutProvider(factory, loggerService, configuration, VelnoLin.Tools.Extensions.Media.OrientedRectangle.Sagittal, VelnoLin.Tools.Extensions.Media.OrientedRectangle.Coronal)},
                {Imaging3DLayoutModus.Galaxis, (factory, splineFactory, loggerService, configuration) => new GalaxisLayoutProvider(splineFactory, factory, loggerService, configuration)},
                {Imaging3DLayoutModus.Mpr, (factory, splineFactory, loggerService, configuration) => new MprLayoutProvider(factory, loggerService, configuration)},
                {Imaging3DLayoutModus.Endo, (factory, splineFactory, loggerService, configuration) => new EndoLayoutProvider(factory, loggerService, configuration)},
            };

        /// <summary>
        /// Initializes a new <see cref="Imaging3DLayoutProviderFactory"/>.
        /// </summary>
        public Imaging3DLayoutProviderFactory(
            ISidexisMediaFrameFactory mediaFrameFactory, 
            ISplineComputationFactory splineComputationFactory, 
            ILoggerService loggerService, 
            IOwsCategorizedConfiguration configuration)
        {
            // The dependencies are only stored here, with no null checks; a null surfaces later,
            // when a provider is built in Create or uses it.
            _mediaFrameFactory = mediaFrameFactory;
            // Only the Galaxis entry passes this on; the Ceph, Mpr and Endo providers are built
            // without it, so a null here only breaks the Galaxis modus.
            _splineComputationFactory = splineComputationFactory;
            _loggerService = loggerService;
            _categorizedConfiguration = configuration;
        }

        /// <summary>
        /// Creates a new instance of an <see cref="IImaging3DLayoutProvider{T}"/>
        /// for the specified <paramref name="imaging3DLayoutModus"/>.
        /// </summary>
        /// <param name="imaging3DLayoutModus">
        /// The modus of the <see cref="IImaging3DLayoutProvider{T}"/>
        /// instance to create.
        /// </param>
        public IImaging3DLayoutProvider<IImaging3DLayout> Create(Imaging3DLayoutModus imaging3DLayoutModus)
        {
            // Throws KeyNotFoundException for any modus without an entry in the static table;
            // there is no fallback layout. Each call runs the factory delegate, so every call
            // returns a new provider that shares this factory's dependencies.
            return _configuration[imaging3DLayoutModus](_mediaFrameFactory, _splineComputationFactory, _loggerService, _categorizedConfiguration);
        }

        /// <summary>
        /// Represents the factory wich is used to retrieve <see cref="ISidexisMediaFrame"/> instances based on the current imaging.
        /// </summary>
        private readonly ISidexisMediaFrameFactory _mediaFrameFactory;
        /// <summary>
        /// Shared with every provider this factory creates, together with the configuration below.
        /// </summary>
        private readonly ILoggerService _loggerService;
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        /// <summary>
        /// Not readonly like the other fields, yet only the constructor assigns it.
        /// </summary>
        private ISplineComputationFactory _splineComputationFactory;
    }
}
