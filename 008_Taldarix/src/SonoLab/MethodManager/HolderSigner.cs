/*
 * Routes signing and signature checks for a holder to PlateSigner when the holder is a Plate, the
 * only supported type, and throws a SonoLabException naming the runtime type for any other holder.
 * Both methods share the same type test, so supporting a new holder type needs a branch in each.
 */
using Taldarix.Common.Interfaces;
using Taldarix.Common;
using Taldarix.Common.Exceptions;

namespace Taldarix.SonoLab.MethodManager
{
    /// <summary>
    /// Persists the holder start-position calibration state inside a method plate file, 
    /// so that the Instrument can verify the authenticity of the calibration state before executing.
    /// It does so by computing a checksum over the contents of the plate and saving it in the
    /// Signature property.
    /// </summary>
    public static class HolderSigner
    {
        /// <summary>
        /// Populates the Signature property of the given holder based on its calibration state.
        /// </summary>
        public static void Sign( IHolder holder, float version )
        {
            if ( holder is Plate )
            {
                PlateSigner.Sign( (Plate)holder, version );
            }
            else
            {
                // A null holder also ends up here, and calling GetType on it throws a
                // NullReferenceException rather than the SonoLabException.
                throw new SonoLabException( "Cannot sign unsupported holder type: " + holder.GetType().Name );
            }
        }

        /// <summary>
        /// Verifies the Signature property of the given holder.
        /// </summary>
        public static bool VerifySignature( IHolder holder )
        {
            if ( holder is Plate )
            {
                return PlateSigner.VerifySignature( (Plate)holder );
            }
            else
            {
                throw new SonoLabException( "Cannot verify signature of unsupported holder type: " + holder.GetType().Name );
            }
        }
    }
}
