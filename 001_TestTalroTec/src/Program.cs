using System.Net.Sockets;

using NUnit.Framework;

using TalroTec;

namespace Test_TalroTec
{
    [TestFixture]
    class Program
    {
        static void Main(string[] args)
        {
        }

        [Test]
        public void testTalroTecASYNC()
        {
            Assert.AreEqual(true, SocketTimeout.execASYNC("10.10.100.219", (int)6050, (int)20));
        }

        [Test]
        public void testTalroTecByTimer()
        {
            Assert.AreEqual(true, SocketTimeout.execByTimer("10.10.100.219", (int)6050, (int)10));
        }
    }
}
