/*
 * Holds a brick's center, id, fill flag, slice orientation and three native pointers; Dispose
 * passes Translation and BrickIndex to Module1.delete with size 12 each, then nulls both.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppLib;

class MultiOrientedBrick
       : System.IDisposable
{
  public unsafe hd* BrickHalfSize;
  public unsafe hd* Translation;
  public unsafe hd* BrickIndex;
  public System.Windows.Media.Media3D.Point3D Center;
  public System.Int32 Id;
  public System.Boolean Filled;
  public System.Int32 SliceOrientation;
private unsafe

  void ReleaseNativeBuffers(){
  hd*e;
  hd*h=Translation;
  if(h!=null){
  Module1.delete(h,((System.UInt64)(12)));
}

  e=BrickIndex;
  if(e!=null){
  Module1.delete(e,((System.UInt64)(12)));
}

  // Both fields are cleared whether or not they were null, so a second Dispose skips both delete
  // calls.
  BrickIndex = null;
  Translation = null;
System.GC.KeepAlive(this);
}
  /// <summary>
  /// A false disposing argument releases nothing.
  /// </summary>
  protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]System.Boolean disposing) {
    if(disposing) {
      ReleaseNativeBuffers();
    }
  }
  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }
}
