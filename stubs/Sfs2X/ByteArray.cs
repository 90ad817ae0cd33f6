// Stand-in for the SmartFox client library (Sfs2X.Util): ByteArray.
namespace Sfs2X.Util;

public class ByteArray
{
	public ByteArray(byte[] bytes) => Bytes = bytes;

	public byte[] Bytes { get; }
}
