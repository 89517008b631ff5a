/*
 * Declares static storage for seventeen images and one icon, each paired by name with a read-only
 * byte array, plus a private constructor that calls Bootstrapper.EnsureInitialized.
 */
namespace ZaltaVex.Licensing.v5 {
    internal sealed partial class LicenseImages {
        
        /// <summary>
        /// The Image and Icon fields are writable, so any code in the assembly may replace them;
        /// the static readonly arrays can be assigned only during type initialization, though their
        /// contents remain mutable.
        /// </summary>
        internal static System.Drawing.Image Image01;
        internal static readonly byte[] ImageData01;
        internal static System.Drawing.Image Image02;
        internal static readonly byte[] ImageData02;
        internal static System.Drawing.Image Image03;
        internal static readonly byte[] ImageData03;
        internal static System.Drawing.Image Image04;
        internal static readonly byte[] ImageData04;
        internal static System.Drawing.Image Image05;
        internal static readonly byte[] ImageData05;
        internal static System.Drawing.Image Image06;
        internal static readonly byte[] ImageData06;
        internal static System.Drawing.Image Image07;
        internal static readonly byte[] ImageData07;
        internal static System.Drawing.Image Image08;
        internal static readonly byte[] ImageData08;
        internal static System.Drawing.Image Image09;
        internal static readonly byte[] ImageData09;
        internal static System.Drawing.Image Image10;
        internal static readonly byte[] ImageData10;
        internal static System.Drawing.Image Image11;
        internal static readonly byte[] ImageData11;
        internal static System.Drawing.Image Image12;
        internal static readonly byte[] ImageData12;
        internal static System.Drawing.Image Image13;
        internal static readonly byte[] ImageData13;
        internal static System.Drawing.Image Image14;
        internal static readonly byte[] ImageData14;
        internal static System.Drawing.Image Image15;
        internal static readonly byte[] ImageData15;
        /// <summary>
        /// AppIcon is the only entry typed as Icon rather than Image, and sits between Image15 and
        /// Image16.
        /// </summary>
        internal static System.Drawing.Icon AppIcon;
        internal static readonly byte[] AppIconData;
        internal static System.Drawing.Image Image16;
        internal static readonly byte[] ImageData16;
        internal static System.Drawing.Image Image17;
        internal static readonly byte[] ImageData17;
        
        /// <summary>
        /// Being private, this constructor permits instances only from inside the class, and each
        /// one runs Bootstrapper.EnsureInitialized.
        /// </summary>
        private LicenseImages() {
            Bootstrapper.EnsureInitialized();
        }
        
    }
}
