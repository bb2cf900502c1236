/*
 * Internal enum with two members: KT1 is explicitly zero and KT2 is one.
 */
namespace Evvovik.Business.Filters
{
	internal enum KernelType
	{
		KT1 = 0,
		KT2,
	}
}
