namespace Exocortex.DSP
{
   /// <summary>
   /// Direction over which to perform the Fourier transform.
   /// </summary>
   public enum FourierDirection
   {
      /// <summary>
      /// Order in which to perform the transformation.
      /// </summary>
      Forward = 1,

      /// <summary>
      /// Order in which to perform the reverse transformation.
      /// </summary>
      Backward = -1
   }
}
