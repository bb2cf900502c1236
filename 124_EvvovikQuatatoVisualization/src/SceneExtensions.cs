using System;
using System.Windows;

namespace Evvovik.Quatato.Visualization
{
   /// <summary>
   ///   Render size settings for scenes
   /// </summary>
   public abstract class SceneExtensions
   {
      #region Private Properties and Methods

      /// <summary>
      /// One lock guards every read and write of maximumRenderSize, because Size is a struct of two
      /// doubles and a concurrent write could otherwise be seen half applied.
      /// </summary>
      private static readonly object maximumRenderSizeLock;

      private static Size maximumRenderSize;

      /// <summary>
      ///   Maximum size (width and height) that a render engine can render. This parameter can be used
      ///   to restrict the render engine's memory consumption.
      /// </summary>
      /// <remarks>
      ///   In rare cases render engine might not be able to render using this maximum
      ///   size because of other constrains in the algorithms/libraries. To enforce this
      ///   correctly RenderEngine abstract class should be extended and the behavior
      ///   must be controlled with protected RenderEngine.PerformRenderScene method.
      /// </remarks>
      public static Size MaximumRenderSize
      {
         get
         {
            Size finalSize;
            lock (maximumRenderSizeLock)
            {
               finalSize = maximumRenderSize;
            }
            return finalSize;
         }
         // The setter is private, so the limit changes only through AdaptMaximumRenderSize.
         private set
         {
            lock (maximumRenderSizeLock)
            {
               maximumRenderSize = value;
            }
         }
      }

      #endregion Private Properties and Methods

      #region Static Constructor

      /// <summary>
      ///   SceneExtensions's static constructor
      /// </summary>
      static SceneExtensions()
      {
         maximumRenderSizeLock = new object();
      }

      #endregion Static Constructor

      #region Public Methods and Operators

      /// <summary>
      ///   Adapts MaximumRenderSize of the render engine according the engine's ability to handle rendering large images.
      /// </summary>
      /// <param name="maxEngineSize">
      ///   Maximum allowed size for the engines produce.   The engines MAY choose to not use the whole available
      ///   resolution.
      /// </param>
      public static void AdaptMaximumRenderSize(Size maxEngineSize)
      {
         // Each dimension is the smaller of the configured limit and the engine limit, with
         // negatives clamped to 0 first; for example, a configured 4096 and an engine 2048 give
         // 2048, and an engine -1 gives 0.
         double width = Math.Min(Math.Max(0, PresentationConfiguration.MaximumRenderSize.Width), Math.Max(0, maxEngineSize.Width));
         double height = Math.Min(Math.Max(0, PresentationConfiguration.MaximumRenderSize.Height), Math.Max(0, maxEngineSize.Height));

         MaximumRenderSize = new Size(width, height);
      }

      #endregion Public Methods and Operators
   }
}
