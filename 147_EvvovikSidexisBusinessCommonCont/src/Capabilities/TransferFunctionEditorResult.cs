/*
 * Pairs a bone value shift with a transfer function, both set once in the constructor.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;

    public class TransferFunctionEditorResult
    {
        public TransferFunctionEditorResult(double boneValueShift, ITransferFunctionModel transferFunction)
        {
            BoneValueShift = boneValueShift;
            TransferFunction = transferFunction;
        }

        /// <summary>
        /// Private setters limit changes to this class, and the shown code assigns these properties
        /// only in the constructor.
        /// </summary>
        public double BoneValueShift { get; private set; }
        public ITransferFunctionModel TransferFunction { get; private set; }
    }
}
