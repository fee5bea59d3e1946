/*
 * Contract for a filter fed raw bytes through input and yielding string messages from swap_msgs.
 */
using System.Collections.Generic;

namespace TcpServer
{
	public interface ProtoFilter
	{
		void input(byte[] data);

		List<string> swap_msgs();
	}
}
