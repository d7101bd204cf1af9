// Stand-in for Unity's UNET NetworkWriter, NetworkReader and MessageBase (UnityEngine.Networking): real little-endian bytes; strings as a 16-bit byte count and UTF-8; net ids (and objects, by their NetworkIdentity) packed.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        readonly MemoryStream m_Stream = new MemoryStream();
        readonly BinaryWriter m_W;
        public NetworkWriter() { m_W = new BinaryWriter(m_Stream); }
        public short Position => (short)m_Stream.Position;
        public byte[] ToArray() => m_Stream.ToArray();
        /// <summary>
        /// Here this is a copy trimmed to the written bytes. Unity's AsArray returns the writer's
        /// internal buffer, which can be longer than what was written.
        /// </summary>
        public byte[] AsArray() => m_Stream.ToArray();

        public void Write(byte value) => m_W.Write(value);
        public void Write(sbyte value) => m_W.Write(value);
        public void Write(bool value) => m_W.Write(value);
        public void Write(short value) => m_W.Write(value);
        public void Write(ushort value) => m_W.Write(value);
        public void Write(int value) => m_W.Write(value);
        public void Write(uint value) => m_W.Write(value);
        public void Write(float value) => m_W.Write(value);

        public void Write(string value)
        {
            if (value == null) { m_W.Write((ushort)0); return; }
            var bytes = Encoding.UTF8.GetBytes(value);
            if (bytes.Length >= 32768) throw new IndexOutOfRangeException("Serialize(string) too long: " + value.Length);
            m_W.Write((ushort)bytes.Length);
            m_W.Write(bytes);
        }

        public void WritePackedUInt32(uint value)
        {
            // Values go out 7 bits per byte, low bits first, with the high bit set on every byte
            // but the last; 300 gives 0xAC 0x02. Unity packs values up to 240 into one byte and
            // uses a different multi-byte layout, so these bytes do not match Unity's.
            for (; value >= 0x80; value >>= 7) m_W.Write((byte)(value | 0x80));
            m_W.Write((byte)value);
        }

        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);
        public void Write(NetworkIdentity value) => WritePackedUInt32(value != null ? value.netId.Value : 0);
        public void Write(GameObject value) => Write(value != null ? value.GetComponent<NetworkIdentity>() : null);
    }

    public class NetworkReader
    {
        readonly BinaryReader m_R;
        public NetworkReader(byte[] buffer) { m_R = new BinaryReader(new MemoryStream(buffer)); }
        public NetworkReader(NetworkWriter writer) : this(writer.AsArray()) { }
        public uint Position => (uint)m_R.BaseStream.Position;
        public int Length => (int)m_R.BaseStream.Length;

        public byte ReadByte() => m_R.ReadByte();
        public sbyte ReadSByte() => m_R.ReadSByte();
        public bool ReadBoolean() => m_R.ReadBoolean();
        public short ReadInt16() => m_R.ReadInt16();
        public ushort ReadUInt16() => m_R.ReadUInt16();
        public int ReadInt32() => m_R.ReadInt32();
        public uint ReadUInt32() => m_R.ReadUInt32();
        public float ReadSingle() => m_R.ReadSingle();

        public string ReadString()
        {
            int count = m_R.ReadUInt16();
            var bytes = m_R.ReadBytes(count);
            if (bytes.Length < count) throw new IndexOutOfRangeException("NetworkReader:ReadString out of range: (" + count + ")");
            return Encoding.UTF8.GetString(bytes);
        }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = m_R.ReadByte();
                value |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
        }

        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());

        public GameObject ReadGameObject()
        {
            var id = ReadNetworkId();
            if (id.IsEmpty()) return null;
            return NetworkServer.active ? NetworkServer.FindLocalObject(id) : ClientScene.FindLocalObject(id);
        }


    }

    public abstract class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader) { }
        public virtual void Serialize(NetworkWriter writer) { }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class EmptyMessage : MessageBase { }
}
