/*
 * Holds one static byte array, NativeCode, initialized inline. The class declares no methods and
 * only makes the array available to code in the same assembly through internal access.
 */
using System.Security;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel.Design;
using System.Resources;
using ZaltaVex.Licensing.v5;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Design;

namespace ZaltaVex.Licensing.v5 {
	class NativeCodeHolder {
		internal static byte[] NativeCode = {
85, 139, 236, 96, 139, 125, 16, 51, 192, 15, 162, 137, 7, 137, 95, 4, 137, 79, 
8, 137, 87, 12, 51, 192, 64, 15, 162, 137, 71, 16, 129, 227, 255, 255, 255, 0, 
137, 95, 20, 137, 79, 24, 137, 87, 28, 184, 0, 0, 0, 128, 15, 162, 61, 1, 0, 0, 
128, 114, 19, 184, 1, 0, 0, 128, 15, 162, 137, 71, 32, 137, 95, 36, 137, 79, 40, 
137, 87, 44, 97, 51, 192, 201, 194, 16, 0
};
	
	}
}
