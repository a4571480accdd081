/*
 * Declares one callback taking an error string, then a message.
 */
namespace IxnoVex {
	public delegate void IxnoVexCallBack(string error, string message);
}
