/*
 * Encodes and decodes text one character at a time with a reversible 8-bit transform: Encode
 * rotates each value left by two bits and then inverts it, while Decode rotates right by two and
 * then inverts, so Decode undoes Encode for values 1 to 255. DebugPrintTrace prints its caller's
 * method and source position, and only in debug builds.
 */
using System.Diagnostics;

namespace WELNOLIO
{
	// kódování stejné jako pic
	class EncoderDecoder{

				
			int CODE_MASK = 0xff;
							
			[System.Diagnostics.Conditional("DEBUG")]
			public static void DebugPrintTrace()
			{
				StackTrace t = new StackTrace(true);
				StackFrame f = t.GetFrame(1);
				System.Console.WriteLine("Trace {0} {1}:{2}\n", f.GetMethod().Name, f.GetFileName(), f.GetFileLineNumber());
			}
			
			public string Encode(string input_stream)
			{
				int input_len = input_stream.Length;
				int it = 0;
				
				int token;
				char[] buffer = new char[input_stream.Length];
				while(it < input_len)
				{
					int c = input_stream[it];
					c = (c > 0) ? c : ((c * -1 - 1) ^ 0xff);

					// Example: 0x41 rotates to 0x05 and inverts to 0xFA, and Decode turns 0xFA
					// back into 0x41.
					token = (c << 2) & CODE_MASK;
					token += ((c >> 6) & CODE_MASK);
					char d=(char)(token ^ CODE_MASK);
					buffer [it]=d;
					it ++;
				}
				string s = new string(buffer,0,it);
				return s;
			}
			
			// kód jako PIC
						
			public string Decode(byte[] input_stream, int length)
			{
				int token;
				char[] buffer = new char[length];
				int it = 0;
				while(it < length)
				{
					int c = input_stream[it];
					c = (c > 0) ? c : ((c * -1 - 1) ^ 0xff);
						
					token = (c >> 2) & CODE_MASK;
					token += (c << 6) & CODE_MASK;
					char d=(char)(token ^ CODE_MASK);
					buffer [it]=d;
					it ++;
				}
				string s = new string(buffer,0,it);
				return s;
			}
	}
}
