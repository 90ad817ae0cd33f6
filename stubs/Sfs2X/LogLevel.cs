// Stand-in for the SmartFox client library (Sfs2X.Logging): LogLevel.
namespace Sfs2X.Logging;

public enum LogLevel
{
	DEBUG,
	INFO,
	WARN,
	ERROR
}
