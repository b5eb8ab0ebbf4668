// Stand-in for Mirror's NetworkWriter/NetworkReader (bytes really written and read), Writer<T>/Reader<T> and the message structs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public static class Writer<T> { public static Action<NetworkWriter, T> write; }
    public static class Reader<T> { public static Func<NetworkReader, T> read; }

    public class NetworkWriter
    {
        readonly MemoryStream ms = new MemoryStream();
        readonly BinaryWriter w;
        internal static readonly UTF8Encoding encoding = new UTF8Encoding(false, true);
        // Assets (Texture2D, Sprite) travel as an index into this table: host and client share the process.
        internal static readonly List<UnityEngine.Object> assets = new List<UnityEngine.Object>();

        internal NetworkWriter() { w = new BinaryWriter(ms); }
        internal int Position => (int)ms.Position;
        internal void Reset() => ms.SetLength(0);
        internal byte[] ToArray() => ms.ToArray();
        internal ArraySegment<byte> ToArraySegment() => new ArraySegment<byte>(ms.GetBuffer(), 0, (int)ms.Length);

        internal void Write<T>(T value)
        {
            var write = Writer<T>.write;
            if (write == null) Debug.LogError($"No writer found for {typeof(T)}. Use a type supported by Mirror or define a custom writer");
            else write(this, value);
        }
        void Nullable<T>(T? v, Action<T> write) where T : struct { WriteBool(v.HasValue); if (v.HasValue) write(v.Value); }

        public void WriteByte(byte v) => w.Write(v);
        public void WriteSByte(sbyte v) => w.Write(v);
        public void WriteChar(char v) => w.Write((ushort)v);
        public void WriteBool(bool v) => w.Write((byte)(v ? 1 : 0));
        public void WriteShort(short v) => w.Write(v);
        public void WriteUShort(ushort v) => w.Write(v);
        public void WriteInt(int v) => w.Write(v);
        public void WriteUInt(uint v) => w.Write(v);
        public void WriteLong(long v) => w.Write(v);
        public void WriteULong(ulong v) => w.Write(v);
        public void WriteFloat(float v) => w.Write(v);
        public void WriteDouble(double v) => w.Write(v);
        public void WriteDecimal(decimal v) { foreach (int i in decimal.GetBits(v)) w.Write(i); }
        public void WriteString(string v)
        {
            if (v == null) { WriteUShort(0); return; }
            byte[] b = encoding.GetBytes(v);
            if (b.Length > ushort.MaxValue - 1) throw new IndexOutOfRangeException($"NetworkWriter.WriteString - Value too long: {b.Length} bytes. Limit: {ushort.MaxValue - 1} bytes");
            WriteUShort(checked((ushort)(b.Length + 1)));
            w.Write(b);
        }
        public void WriteBytesAndSize(byte[] v)
        {
            if (v == null) { WriteUInt(0); return; }
            WriteUInt(checked((uint)v.Length) + 1u);
            w.Write(v);
        }
        public void WriteBytesAndSizeSegment(ArraySegment<byte> v)
        {
            if (v.Array == null) { WriteUInt(0); return; }
            WriteUInt(checked((uint)v.Count) + 1u);
            w.Write(v.Array, v.Offset, v.Count);
        }
        public void WriteVector2(Vector2 v) { WriteFloat(v.x); WriteFloat(v.y); }
        public void WriteVector3(Vector3 v) { WriteFloat(v.x); WriteFloat(v.y); WriteFloat(v.z); }
        public void WriteVector4(Vector4 v) { WriteFloat(v.x); WriteFloat(v.y); WriteFloat(v.z); WriteFloat(v.w); }
        public void WriteVector2Int(Vector2Int v) { WriteInt(v.x); WriteInt(v.y); }
        public void WriteVector3Int(Vector3Int v) { WriteInt(v.x); WriteInt(v.y); WriteInt(v.z); }
        public void WriteColor(Color v) { WriteFloat(v.r); WriteFloat(v.g); WriteFloat(v.b); WriteFloat(v.a); }
        public void WriteColor32(Color32 v) { WriteByte(v.r); WriteByte(v.g); WriteByte(v.b); WriteByte(v.a); }
        public void WriteQuaternion(Quaternion v) { WriteFloat(v.x); WriteFloat(v.y); WriteFloat(v.z); WriteFloat(v.w); }
        public void WriteRect(Rect v) { WriteFloat(v.x); WriteFloat(v.y); WriteFloat(v.width); WriteFloat(v.height); }
        public void WritePlane(Plane v) { WriteVector3(v.normal); WriteFloat(v.distance); }
        public void WriteRay(Ray v) { WriteVector3(v.origin); WriteVector3(v.direction); }
        public void WriteMatrix4x4(Matrix4x4 v) { for (int i = 0; i < 16; i++) WriteFloat(v[i]); }
        public void WriteGuid(Guid v) => w.Write(v.ToByteArray());
        public void WriteDateTime(DateTime v) => WriteDouble(v.ToOADate());
        public void WriteUri(Uri v) => WriteString(v?.ToString());

        public void WriteByteNullable(byte? v) => Nullable(v, WriteByte);
        public void WriteSByteNullable(sbyte? v) => Nullable(v, WriteSByte);
        public void WriteCharNullable(char? v) => Nullable(v, WriteChar);
        public void WriteBoolNullable(bool? v) => Nullable(v, WriteBool);
        public void WriteShortNullable(short? v) => Nullable(v, WriteShort);
        public void WriteUShortNullable(ushort? v) => Nullable(v, WriteUShort);
        public void WriteIntNullable(int? v) => Nullable(v, WriteInt);
        public void WriteUIntNullable(uint? v) => Nullable(v, WriteUInt);
        public void WriteLongNullable(long? v) => Nullable(v, WriteLong);
        public void WriteULongNullable(ulong? v) => Nullable(v, WriteULong);
        public void WriteFloatNullable(float? v) => Nullable(v, WriteFloat);
        public void WriteDoubleNullable(double? v) => Nullable(v, WriteDouble);
        public void WriteDecimalNullable(decimal? v) => Nullable(v, WriteDecimal);
        public void WriteVector2Nullable(Vector2? v) => Nullable(v, WriteVector2);
        public void WriteVector3Nullable(Vector3? v) => Nullable(v, WriteVector3);
        public void WriteVector4Nullable(Vector4? v) => Nullable(v, WriteVector4);
        public void WriteVector2IntNullable(Vector2Int? v) => Nullable(v, WriteVector2Int);
        public void WriteVector3IntNullable(Vector3Int? v) => Nullable(v, WriteVector3Int);
        public void WriteColorNullable(Color? v) => Nullable(v, WriteColor);
        public void WriteColor32Nullable(Color32? v) => Nullable(v, WriteColor32);
        public void WriteQuaternionNullable(Quaternion? v) => Nullable(v, WriteQuaternion);
        public void WriteRectNullable(Rect? v) => Nullable(v, WriteRect);
        public void WritePlaneNullable(Plane? v) => Nullable(v, WritePlane);
        public void WriteRayNullable(Ray? v) => Nullable(v, WriteRay);
        public void WriteMatrix4x4Nullable(Matrix4x4? v) => Nullable(v, WriteMatrix4x4);
        public void WriteGuidNullable(Guid? v) => Nullable(v, WriteGuid);
        public void WriteDateTimeNullable(DateTime? v) => Nullable(v, WriteDateTime);

        public void WriteArray<T>(T[] array)
        {
            if (array == null) { WriteInt(-1); return; }
            WriteInt(array.Length);
            foreach (T item in array) Write(item);
        }

        // Spawned objects travel by netId (and component index), resolved back from the spawned objects.
        public void WriteNetworkIdentity(NetworkIdentity v)
        {
            if (v == null) { WriteUInt(0); return; }
            if (v.netId == 0) Debug.LogWarning($"Attempted to serialize unspawned GameObject: {v.name}. Prefabs and unspawned GameObjects would always be null on the other side.");
            WriteUInt(v.netId);
        }
        public void WriteNetworkBehaviour(NetworkBehaviour v)
        {
            // An unspawned behaviour is written as 0 without a message. Mirror logs a warning for
            // that case.
            if (v == null || v.netId == 0) { WriteUInt(0); return; }
            WriteUInt(v.netId);
            WriteByte(v.ComponentIndex);
        }
        public void WriteTransform(Transform v) => WriteNetworkIdentity(v == null ? null : Identity(v.gameObject));
        public void WriteGameObject(GameObject v) => WriteNetworkIdentity(v == null ? null : Identity(v));
        static NetworkIdentity Identity(GameObject go)
        {
            var id = go.GetComponent<NetworkIdentity>();
            if (id == null) Debug.LogWarning($"Attempted to sync a GameObject ({go}) which isn't networked. GameObject without a NetworkIdentity component can't be synced.");
            return id;
        }
        void WriteAsset(UnityEngine.Object v)
        {
            if (v == null) { WriteInt(-1); return; }
            int i = assets.IndexOf(v);
            if (i < 0) { i = assets.Count; assets.Add(v); }
            WriteInt(i);
        }
        /// <summary>
        /// Only an index into the shared table is written. Mirror writes a texture's size and
        /// pixels, and for a sprite also its rect and pivot. These bytes can only be read back in
        /// the same process, and only while the table still holds the asset.
        /// </summary>
        public void WriteTexture2D(Texture2D v) => WriteAsset(v);
        public void WriteSprite(Sprite v) => WriteAsset(v);
    }

    public class NetworkReader
    {
        readonly BinaryReader r;
        readonly int length;

        internal NetworkReader(ArraySegment<byte> segment)
        {
            r = new BinaryReader(new MemoryStream(segment.Array ?? Array.Empty<byte>(), segment.Offset, segment.Count, false));
            length = segment.Count;
        }
        internal NetworkReader(byte[] bytes) : this(new ArraySegment<byte>(bytes)) { }
        internal int Position => (int)r.BaseStream.Position;
        internal int Remaining => length - Position;

        internal T Read<T>()
        {
            var read = Reader<T>.read;
            if (read != null) return read(this);
            Debug.LogError($"No reader found for {typeof(T)}. Use a type supported by Mirror or define a custom reader");
            return default;
        }
        T? Nullable<T>(Func<T> read) where T : struct => ReadBool() ? read() : (T?)null;
        byte[] Bytes(int count)
        {
            if (count > Remaining) throw new EndOfStreamException($"ReadBytes can't read {count} bytes because it would read past the end of the stream.");
            return r.ReadBytes(count);
        }

        public byte ReadByte() => r.ReadByte();
        public sbyte ReadSByte() => r.ReadSByte();
        public char ReadChar() => (char)r.ReadUInt16();
        public bool ReadBool() => r.ReadByte() != 0;
        public short ReadShort() => r.ReadInt16();
        public ushort ReadUShort() => r.ReadUInt16();
        public int ReadInt() => r.ReadInt32();
        public uint ReadUInt() => r.ReadUInt32();
        public long ReadLong() => r.ReadInt64();
        public ulong ReadULong() => r.ReadUInt64();
        public float ReadFloat() => r.ReadSingle();
        public double ReadDouble() => r.ReadDouble();
        public decimal ReadDecimal() => new decimal(new[] { ReadInt(), ReadInt(), ReadInt(), ReadInt() });
        public string ReadString()
        {
            ushort size = ReadUShort();
            return size == 0 ? null : NetworkWriter.encoding.GetString(Bytes(size - 1));
        }
        public byte[] ReadBytesAndSize()
        {
            uint count = ReadUInt();
            return count == 0 ? null : Bytes(checked((int)(count - 1u)));
        }
        public ArraySegment<byte> ReadBytesAndSizeSegment()
        {
            byte[] b = ReadBytesAndSize();
            // The bytes are copied into a new array. Mirror returns a segment over the reader's
            // own buffer instead.
            return b == null ? default : new ArraySegment<byte>(b);
        }
        public Vector2 ReadVector2() => new Vector2(ReadFloat(), ReadFloat());
        public Vector3 ReadVector3() => new Vector3(ReadFloat(), ReadFloat(), ReadFloat());
        public Vector4 ReadVector4() => new Vector4(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat());
        public Vector2Int ReadVector2Int() => new Vector2Int(ReadInt(), ReadInt());
        public Vector3Int ReadVector3Int() => new Vector3Int(ReadInt(), ReadInt(), ReadInt());
        public Color ReadColor() => new Color(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat());
        public Color32 ReadColor32() => new Color32(ReadByte(), ReadByte(), ReadByte(), ReadByte());
        public Quaternion ReadQuaternion() => new Quaternion(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat());
        public Rect ReadRect() => new Rect(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat());
        public Plane ReadPlane() { Vector3 n = ReadVector3(); return new Plane(n, ReadFloat()); }
        public Ray ReadRay() { Vector3 o = ReadVector3(); return new Ray(o, ReadVector3()); }
        public Matrix4x4 ReadMatrix4x4() { var m = new Matrix4x4(); for (int i = 0; i < 16; i++) m[i] = ReadFloat(); return m; }
        public Guid ReadGuid() => new Guid(Bytes(16));
        public DateTime ReadDateTime() => DateTime.FromOADate(ReadDouble());
        public Uri ReadUri() { string s = ReadString(); return string.IsNullOrWhiteSpace(s) ? null : new Uri(s); }

        public byte? ReadByteNullable() => Nullable(ReadByte);
        public sbyte? ReadSByteNullable() => Nullable(ReadSByte);
        public char? ReadCharNullable() => Nullable(ReadChar);
        public bool? ReadBoolNullable() => Nullable(ReadBool);
        public short? ReadShortNullable() => Nullable(ReadShort);
        public ushort? ReadUShortNullable() => Nullable(ReadUShort);
        public int? ReadIntNullable() => Nullable(ReadInt);
        public uint? ReadUIntNullable() => Nullable(ReadUInt);
        public long? ReadLongNullable() => Nullable(ReadLong);
        public ulong? ReadULongNullable() => Nullable(ReadULong);
        public float? ReadFloatNullable() => Nullable(ReadFloat);
        public double? ReadDoubleNullable() => Nullable(ReadDouble);
        public decimal? ReadDecimalNullable() => Nullable(ReadDecimal);
        public Vector2? ReadVector2Nullable() => Nullable(ReadVector2);
        public Vector3? ReadVector3Nullable() => Nullable(ReadVector3);
        public Vector4? ReadVector4Nullable() => Nullable(ReadVector4);
        public Vector2Int? ReadVector2IntNullable() => Nullable(ReadVector2Int);
        public Vector3Int? ReadVector3IntNullable() => Nullable(ReadVector3Int);
        public Color? ReadColorNullable() => Nullable(ReadColor);
        public Color32? ReadColor32Nullable() => Nullable(ReadColor32);
        public Quaternion? ReadQuaternionNullable() => Nullable(ReadQuaternion);
        public Rect? ReadRectNullable() => Nullable(ReadRect);
        public Plane? ReadPlaneNullable() => Nullable(ReadPlane);
        public Ray? ReadRayNullable() => Nullable(ReadRay);
        public Matrix4x4? ReadMatrix4x4Nullable() => Nullable(ReadMatrix4x4);
        public Guid? ReadGuidNullable() => Nullable(ReadGuid);
        public DateTime? ReadDateTimeNullable() => Nullable(ReadDateTime);

        public T[] ReadArray<T>()
        {
            int length = ReadInt();
            if (length < 0) return null;
            if (length > Remaining) throw new EndOfStreamException($"Received array that is too large: {length}");
            var result = new T[length];
            for (int i = 0; i < length; i++) result[i] = Read<T>();
            return result;
        }

        public NetworkIdentity ReadNetworkIdentity()
        {
            uint netId = ReadUInt();
            // Ids are looked up only among the server's spawned objects. Mirror looks in
            // NetworkClient.spawned on a client and in NetworkServer.spawned on the server.
            return netId != 0 && NetworkServer.spawned.TryGetValue(netId, out var id) ? id : null;
        }
        public NetworkBehaviour ReadNetworkBehaviour()
        {
            uint netId = ReadUInt();
            if (netId == 0) return null;
            byte index = ReadByte();
            return NetworkServer.spawned.TryGetValue(netId, out var id) && id != null && index < id.NetworkBehaviours.Length ? id.NetworkBehaviours[index] : null;
        }
        public NetworkBehaviourSyncVar ReadNetworkBehaviourSyncVar()
        {
            uint netId = ReadUInt();
            return new NetworkBehaviourSyncVar(netId, netId != 0 ? ReadByte() : 0);
        }
        public Transform ReadTransform() { var id = ReadNetworkIdentity(); return id != null ? id.transform : null; }
        public GameObject ReadGameObject() { var id = ReadNetworkIdentity(); return id != null ? id.gameObject : null; }
        T ReadAsset<T>() where T : UnityEngine.Object { int i = ReadInt(); return i >= 0 && i < NetworkWriter.assets.Count ? NetworkWriter.assets[i] as T : null; }
        public Texture2D ReadTexture2D() => ReadAsset<Texture2D>();
        public Sprite ReadSprite() => ReadAsset<Sprite>();
    }

    public struct NetworkBehaviourSyncVar
    {
        public uint netId;
        public byte componentIndex;
        public NetworkBehaviourSyncVar(uint netId, int componentIndex) { this.netId = netId; this.componentIndex = (byte)componentIndex; }
    }

    public enum SceneOperation : byte { Normal, LoadAdditive, UnloadAdditive }

    public struct TimeSnapshotMessage { }
    public struct ReadyMessage { }
    public struct NotReadyMessage { }
    public struct AddPlayerMessage { }
    public struct ObjectSpawnStartedMessage { }
    public struct ObjectSpawnFinishedMessage { }
    public struct SceneMessage { public string sceneName; public SceneOperation sceneOperation; public bool customHandling; }
    public struct CommandMessage { public uint netId; public byte componentIndex; public ushort functionHash; public ArraySegment<byte> payload; }
    public struct RpcMessage { public uint netId; public byte componentIndex; public ushort functionHash; public ArraySegment<byte> payload; }
    public struct RpcBufferMessage { public ArraySegment<byte> payload; }
    public struct SpawnMessage
    {
        public uint netId; public bool isLocalPlayer; public bool isOwner; public ulong sceneId; public uint assetId;
        public Vector3 position; public Quaternion rotation; public Vector3 scale; public ArraySegment<byte> payload;
    }
    public struct ChangeOwnerMessage { public uint netId; public bool isOwner; public bool isLocalPlayer; }
    public struct ObjectDestroyMessage { public uint netId; }
    public struct ObjectHideMessage { public uint netId; }
    public struct EntityStateMessage { public uint netId; public ArraySegment<byte> payload; }
    public struct NetworkPingMessage { public double clientTime; }
    public struct NetworkPongMessage { public double clientTime; }
}
