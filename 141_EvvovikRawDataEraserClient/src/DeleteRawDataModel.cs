/*
 * Declares a model class with no members of its own, so any members IDeleteRawDataModel requires
 * come from NotifyPropertyChangedBase.
 */
using VelnoLin.Tools;
using VelnoLin.Tools.Types;
using VelnoLin.Shell.Contracts;
using Evvovik.RawDataEraser.Client.ViewInterfaces;
using System.Windows;

namespace Evvovik.RawDataEraser.Client
{
    public class DeleteRawDataModel : NotifyPropertyChangedBase, IDeleteRawDataModel
    {
    }
}
