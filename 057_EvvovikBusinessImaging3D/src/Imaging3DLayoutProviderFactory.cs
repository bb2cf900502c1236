/*
 * Creates a fresh layout provider for a requested Imaging3DLayoutModus. A static table maps each
 * supported mode to a factory function. Each factory instance passes the frame factory, spline
 * factory, logger and configuration it was built with to that function.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Business.Imaging3D
{
    public class Imaging3DLayoutProviderFactory : IImaging3DLayoutProviderFactory
    {
        #region Construction

        public Imaging3DLayoutProviderFactory(
            ISidexisMediaFrameFactory mediaFrameFactory, 
            ISplineComputationFactory splineComputationFactory, 
            ILoggerService loggerService, 
            IOwsCategorizedConfiguration configuration)
        {
            // These dependencies are handed unchanged to every provider this instance creates.
            _splineComputationFactory = splineComputationFactory;
            _loggerService = loggerService;
            _mediaFrameFactory = mediaFrameFactory;
            _categorizedConfiguration = configuration;
        }

        #endregion

        #region Interface implementations

        /// <summary>
        /// These ones are building a mapping between the Imaging3DLayoutModus and matching instances of LayoutProviderBase classes.
        /// </summary>
        static Imaging3DLayoutProviderFactory()
        {
            // Both ceph modes use CephLayoutProvider and differ only in orientations. CephApPa
            // puts the ceph view on Coronal with a Sagittal slice, and CephLateral does the
            // reverse. Only the Galaxis provider receives the spline factory.
            _configuration = new Dictionary<Imaging3DLayoutModus, Func<ISidexisMediaFrameFactory, ISplineComputationFactory, ILoggerService, IOwsCategorizedConfiguration, IImaging3DLayoutProvider<IImaging3DLayout>>> 
            {
                {Imaging3DLayoutModus.Galaxis, (factory, splineFactory, loggerService, configuration) => new GalaxisLayoutProvider(splineFactory, factory, loggerService, configuration)},
                {Imaging3DLayoutModus.CephApPa, (factory, splineFactory, loggerService, configuration) => new CephLayoutProvider(factory, loggerService, configuration, OrientedRectangle.Coronal, OrientedRectangle.Sagittal)},
                {Imaging3DLayoutModus.CephLateral, (factory, splineFactory, loggerService, configuration) => new CephLayoutProvider(factory, loggerService, configuration, OrientedRectangle.Sagittal, OrientedRectangle.Coronal)},
                {Imaging3DLayoutModus.Mpr, (factory, splineFactory, loggerService, configuration) => new MprLayoutProvider(factory, loggerService, configuration)},
                {Imaging3DLayoutModus.Endo, (factory, splineFactory, loggerService, configuration) => new EndoLayoutProvider(factory, loggerService, configuration)}
            };
        }

        public IImaging3DLayoutProvider<IImaging3DLayout> Create(Imaging3DLayoutModus imaging3DLayoutModus)
        {
            // Each call builds a new provider. A mode missing from the table makes the dictionary
            // indexer throw KeyNotFoundException.
            return _configuration[imaging3DLayoutModus].Invoke(_mediaFrameFactory, _splineComputationFactory, _loggerService, _categorizedConfiguration);
        }

        #endregion

        #region Private helper properties

        /// <summary>
        /// Static and filled once by the static constructor, so all factory instances share the
        /// same mapping.
        /// </summary>
        private static readonly IDictionary<Imaging3DLayoutModus, Func<ISidexisMediaFrameFactory, ISplineComputationFactory, ILoggerService, IOwsCategorizedConfiguration, IImaging3DLayoutProvider<IImaging3DLayout>>> _configuration;
        private readonly ISidexisMediaFrameFactory _mediaFrameFactory;
        private readonly ILoggerService _loggerService;
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        private ISplineComputationFactory _splineComputationFactory;
        #endregion
    }
}
