/*
 * Reads host, port and seconds from the arguments, then prints the results of two SocketTimeout
 * calls made with them.
 */
#:project 002_TalroTec/TalroTec.csproj
// dotnet run Example.cs -- HOST PORT SECONDS
using TalroTec;

string host = args[0];
int port = int.Parse(args[1]);
int timeOut = int.Parse(args[2]);

try
{
    Console.WriteLine("execASYNC: " + SocketTimeout.execASYNC(host, port, timeOut));
}
catch (ApplicationException ex)
{
    Console.WriteLine("execASYNC: " + ex.Message);
}
// Unlike the first call, no exception from this call is caught.
Console.WriteLine("execByTimer: " + SocketTimeout.execByTimer(host, port, timeOut));
