/*
 * Holds a brick's center, id and fill flag alongside a native Translation pointer, which Dispose
 * passes to Module1.delete with size 12 and then clears.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppLib;

class Brick
       : System.IDisposable
{
  public unsafe hd* Translation;
  public System.Windows.Media.Media3D.Point3D Center;
  public System.Int32 Id;
  public System.Boolean Filled;
private unsafe

  void ReleaseTranslation(){
  hd*e=Translation;  {
  if(e!=null){
  hd*h=e;  {
  Module1.delete(h,((System.UInt64)(12)));
  // Clearing the field means a repeated Dispose finds null and skips the delete call.
  Translation = null;
      }

}

}

System.GC.KeepAlive(this);
}
  protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]System.Boolean disposing) {
    if(disposing) {
      ReleaseTranslation();
    }
  }
  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }
}
