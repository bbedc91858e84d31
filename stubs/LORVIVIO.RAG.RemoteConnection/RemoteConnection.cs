// Stand-in for the maker's LORVIVIO.RAG.RemoteConnection library (not in this repository): the
// running game is a host that is not rebuilt, so this connection only says on the console which
// button it was asked to press.
using System;

namespace LORVIVIO.RAG.RemoteConnection
{
    public class RemoteConnection
    {
        public bool IsConnected()
        {
            return true;
        }

        public void PressButton(string path)
        {
            Console.WriteLine("RemoteConnection: pressed button \"{0}\"", path);
        }
    }
}
