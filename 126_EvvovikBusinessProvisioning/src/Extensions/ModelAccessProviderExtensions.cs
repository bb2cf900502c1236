/*
 * Runs a delegate against a model obtained from AccessForRead or AccessForWrite inside a using
 * block. The access handle is therefore disposed after the delegate finishes, even when the
 * delegate throws. The read variant returns the delegate's result, and the write variant runs the
 * delegate only for its changes to the model.
 */
#nullable disable
namespace Evvovik.Business.Provisioning.Extensions {
  using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.IntegrationTesting;
  using Evvovik.Business.Provisioning.Models.Access;
  using System;

  public static class ModelAccessProviderExtensions {
    public static TResult AccessModelForRead<TModel, TResult>(
      this IModelAccessProvider<TModel> modelAccessor,
      Func<TModel, TResult> readAccessFunc)
      where TModel : class {
      using (modelAccessor.AccessForRead(out TModel model))
        return readAccessFunc(model);
    }

    public static void ModifyModel<TModel>(this IModelAccessProvider<TModel> modelAccessor, Action<TModel> writeAccessDelegate) where TModel : class {
      Assert.AssertNotNull(modelAccessor, nameof (modelAccessor));
      Assert.AssertNotNull(writeAccessDelegate, nameof (writeAccessDelegate));
      using (modelAccessor.AccessForWrite(out TModel model))
        writeAccessDelegate(model);
    }
  }
}
