/*
 * Declares the native entry points of LoggerSecurity.dll used for the challenge and response
 * handshake around the log upload. Each import binds to an exact decorated export name through
 * ExactSpelling, uses the Cdecl convention, and marshals each bool result as a single byte.
 * Buffers are byte arrays and StringBuilders that the caller allocates, and the builders are
 * marshalled as LPStr. Sender passes the same originalMessage builder to GetClientChallengeMessage
 * and then to ClientProcessServerResponse, and it reads XML node and header names from the three
 * getters.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Elnerex.UsageLog.Sender
{
    /// <summary>
    /// Only static extern declarations live here, so a mismatch between these signatures and the
    /// DLL shows up only when a method is called.
    /// </summary>
    public static class LoggerSecurityWrapper
    {

        /// <summary>
        /// Stateless server-side form: the client challenge is declared at 88 bytes and the server
        /// challenge at 144; obfclientChallResponse has no SizeConst, so its length is whatever the
        /// caller allocates.
        /// </summary>
        [DllImport("LoggerSecurity.dll", EntryPoint="?ServerProcessClientRequestStateLess@CmjHandShake@@SA_NPAE00@Z", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ServerProcessClientRequestStateLess([MarshalAs(UnmanagedType.LPArray, SizeConst=88)] byte[] clientChallenge, byte[] obfclientChallResponse, [MarshalAs(UnmanagedType.LPArray, SizeConst = 144)] byte[] serverChallenge);

        /// <summary>
        /// Unlike the other imports, serverChallenge is passed by ref, so the native side receives
        /// a reference to the array rather than the array contents alone.
        /// </summary>
        [DllImport("LoggerSecurity.dll", EntryPoint = "?ServerProcessClientRequest@CmjHandShake@@SA_NPAE0AAPAE0@Z", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ServerProcessClientRequest([MarshalAs(UnmanagedType.LPArray, SizeConst = 88)] byte[] clientChallenge, byte[] obfclientChallResponse, ref byte[] serverChallenge, [MarshalAs(UnmanagedType.LPStr)] StringBuilder originalMessage);

        /// <summary>
        /// AuthenticateClient and its stateless form differ only in the declared clientResponse
        /// length, 39 bytes against 88.
        /// </summary>
        [DllImport("LoggerSecurity.dll", EntryPoint = "?AuthenticateClient@CmjHandShake@@SA_NPAE0@Z", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool AuthenticateClient([MarshalAs(UnmanagedType.LPStr)] StringBuilder originalMessage, [MarshalAs(UnmanagedType.LPArray, SizeConst = 39)] byte[] clientResponse);
		
		[DllImport("LoggerSecurity.dll", EntryPoint = "?AuthenticateClientStateLess@CmjHandShake@@SA_NPAE0@Z", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool AuthenticateClientStateLess([MarshalAs(UnmanagedType.LPStr)] StringBuilder originalMessage, [MarshalAs(UnmanagedType.LPArray, SizeConst = 88)] byte[] clientResponse);

        /// <summary>
        /// Sender supplies a builder with capacity 39 and an 88-byte array here, then passes the
        /// same builder to ClientProcessServerResponse.
        /// </summary>
        [DllImport("LoggerSecurity.dll", EntryPoint = "?GetClientChallengeMessage@CmjHandShake@@SAXPAE0@Z", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetClientChallengeMessage([MarshalAs(UnmanagedType.LPStr)] StringBuilder originalMessage, byte[] encryptedMessage);

        /// <summary>
        /// Sender returns this result from SendGETRequest, and the 39-byte clientResponseMessage it
        /// fills is written into the upload request body.
        /// </summary>
        [DllImport("LoggerSecurity.dll", EntryPoint = "?ClientProcessServerResponse@CmjHandShake@@SA_NPAE000@Z", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ClientProcessServerResponse([MarshalAs(UnmanagedType.LPStr)] StringBuilder originalMessage, [MarshalAs(UnmanagedType.LPArray, SizeConst = 39)] byte[] serverResponseMessage, [MarshalAs(UnmanagedType.LPArray, SizeConst = 88)] byte[] serverChallengeMessage, [MarshalAs(UnmanagedType.LPArray, SizeConst = 39)] byte[] clientResponseMessage);

		/// <summary>
		/// The stateless variant declares larger buffers: 160 bytes for the server challenge and
		/// 104 for the client response.
		/// </summary>
		[DllImport("LoggerSecurity.dll", EntryPoint = "?ClientProcessServerResponseStateLess@CmjHandShake@@SA_NPAE000@Z", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ClientProcessServerResponseStateLess([MarshalAs(UnmanagedType.LPStr)] StringBuilder originalMessage, [MarshalAs(UnmanagedType.LPArray, SizeConst = 39)] byte[] serverResponseMessage, [MarshalAs(UnmanagedType.LPArray, SizeConst = 160)] byte[] serverChallengeMessage, [MarshalAs(UnmanagedType.LPArray, SizeConst = 104)] byte[] clientResponseMessage);

        /// <summary>
        /// These three getters use CharSet.Ansi and fill one builder with a name; Sender allocates
        /// capacity 50 for each.
        /// </summary>
        [DllImport("LoggerSecurity.dll", EntryPoint = "?GetServerResponseNodeName@CmjHandShake@@SAXPAE@Z", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetServerResponseNodeName([MarshalAs(UnmanagedType.LPStr)] StringBuilder nodeName);

		[DllImport("LoggerSecurity.dll", EntryPoint = "?GetServerMessageNodeName@CmjHandShake@@SAXPAE@Z", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetServerMessageNodeName([MarshalAs(UnmanagedType.LPStr)] StringBuilder nodeName);

        [DllImport("LoggerSecurity.dll", EntryPoint = "?GetFileNameHdr@CmjHandShake@@SAXPAE@Z", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetFileNameHdr([MarshalAs(UnmanagedType.LPStr)] StringBuilder fileNameHdr);
    }
}
