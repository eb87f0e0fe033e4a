// Stands in for the M2Mqtt client library, which NuGet does not serve: a small MQTT 3.1.1 client
// over TCP with only the members that Form1 calls.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public class MqttClient
    {
        readonly string brokerHostName;
        TcpClient tcp;
        NetworkStream stream;
        ushort packetId;

        public MqttClient(string brokerHostName)
        {
            this.brokerHostName = brokerHostName;
        }

        /// <summary>Raised on the receive thread for each PUBLISH from the broker.</summary>
        public event EventHandler<MqttMsgPublishEventArgs> MqttMsgPublishReceived;

        public bool IsConnected { get; private set; }

        public void Connect(string clientId, string username, string password)
        {
            tcp = new TcpClient(brokerHostName, 1883);
            stream = tcp.GetStream();
            var body = new MemoryStream();
            WriteString(body, "MQTT");
            body.WriteByte(4);    // protocol level: 3.1.1
            body.WriteByte(0xC2); // user name, password, clean session
            body.WriteByte(0);    // keep-alive 0: the broker expects no pings
            body.WriteByte(0);
            WriteString(body, clientId);
            WriteString(body, username);
            WriteString(body, password);
            Send(0x10, body);
            byte[] ack;
            // Unlike M2Mqtt, whose Connect returns the CONNACK return code and leaves the caller
            // to check it, this stub returns nothing and throws when the broker refuses.
            if (ReadPacket(out ack) != 0x20 || ack[1] != 0)
            {
                tcp.Close();
                throw new IOException("The broker refused the connection.");
            }
            IsConnected = true;
            new Thread(Receive) { IsBackground = true }.Start();
        }

        /// <summary>
        /// M2Mqtt's Subscribe returns the packet identifier it sent, while this stub returns
        /// nothing.
        /// </summary>
        public void Subscribe(string[] topics, byte[] qosLevels)
        {
            var body = new MemoryStream();
            packetId++;
            body.WriteByte((byte)(packetId >> 8));
            body.WriteByte((byte)packetId);
            for (int i = 0; i < topics.Length; i++)
            {
                WriteString(body, topics[i]);
                body.WriteByte(qosLevels[i]);
            }
            Send(0x82, body);
        }

        /// <summary>Does not wait for the receive thread, which may be blocked on the caller's thread.</summary>
        public void Disconnect()
        {
            IsConnected = false;
            try
            {
                Send(0xE0, new MemoryStream());
            }
            finally
            {
                tcp.Close();
            }
        }

        void Receive()
        {
            while (true)
            {
                int type;
                byte[] body;
                try
                {
                    type = ReadPacket(out body);
                }
                catch (Exception)
                {
                    IsConnected = false;
                    return;
                }
                if (type >> 4 != 3 || MqttMsgPublishReceived == null)
                {
                    continue;
                }
                // QoS 0 PUBLISH: topic, then the payload with no packet identifier.
                int topicLength = body[0] << 8 | body[1];
                var message = new byte[body.Length - 2 - topicLength];
                Array.Copy(body, 2 + topicLength, message, 0, message.Length);
                MqttMsgPublishReceived(this, new MqttMsgPublishEventArgs(Encoding.UTF8.GetString(body, 2, topicLength), message));
            }
        }

        int ReadPacket(out byte[] body)
        {
            int type = ReadByte();
            int length = 0;
            for (int shift = 0; ; shift += 7)
            {
                int b = ReadByte();
                length |= (b & 127) << shift;
                if (b < 128)
                {
                    break;
                }
            }
            body = new byte[length];
            for (int read = 0; read < length;)
            {
                int n = stream.Read(body, read, length - read);
                if (n == 0)
                {
                    throw new IOException("The broker closed the connection.");
                }
                read += n;
            }
            return type;
        }

        int ReadByte()
        {
            int b = stream.ReadByte();
            if (b < 0)
            {
                throw new IOException("The broker closed the connection.");
            }
            return b;
        }

        void Send(byte header, MemoryStream body)
        {
            var packet = new MemoryStream();
            packet.WriteByte(header);
            long length = body.Length;
            do
            {
                byte digit = (byte)(length % 128);
                length /= 128;
                packet.WriteByte(length > 0 ? (byte)(digit | 128) : digit);
            } while (length > 0);
            body.WriteTo(packet);
            packet.WriteTo(stream);
        }

        static void WriteString(Stream target, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            target.WriteByte((byte)(bytes.Length >> 8));
            target.WriteByte((byte)bytes.Length);
            target.Write(bytes, 0, bytes.Length);
        }
    }
}
