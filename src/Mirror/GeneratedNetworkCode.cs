/*
 * Converts Mirror's built-in network messages and the game's own enums and value structs to and
 * from bytes, and installs the converters in Mirror's static Writer<T>.write and Reader<T>.read
 * slots so that generic serialization of a type T can find them. Each _Write_ method appends a
 * value's fields to a NetworkWriter in a fixed order, and the matching _Read_ method pulls them
 * back out of a NetworkReader in that same order. The bytes carry no field names, so the two sides
 * must agree field for field. Enums travel as their underlying number, structs as a run of
 * primitive writes, and arrays go through WriteArray and ReadArray, which look up the element
 * converter in the same static slots that InitReadWriters fills before the first scene loads.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Mirror
{
    /// <summary>
    /// A static holder with no fields. The only state its methods touch is the NetworkWriter or
    /// NetworkReader passed in and, in InitReadWriters, the global Writer&lt;T&gt; and
    /// Reader&lt;T&gt; slots.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public static class GeneratedNetworkCode
    {
        // SERIALIZATION FOR TYPE TimeSnapshotMessage
        public static TimeSnapshotMessage _Read_Mirror_TimeSnapshotMessage(NetworkReader reader) => new TimeSnapshotMessage{};
        /// <summary>
        /// Writes zero bytes. If a field is ever added to this message, the read above must consume
        /// it at the same position, or every later value in the buffer shifts.
        /// </summary>
        public static void _Write_Mirror_TimeSnapshotMessage(NetworkWriter writer, TimeSnapshotMessage value) {}

        // SERIALIZATION FOR TYPE ReadyMessage
        public static ReadyMessage _Read_Mirror_ReadyMessage(NetworkReader reader) => new ReadyMessage{};
        /// <summary>
        /// Writes nothing. Its wire form is identical to that of NotReadyMessage and
        /// AddPlayerMessage below.
        /// </summary>
        public static void _Write_Mirror_ReadyMessage(NetworkWriter writer, ReadyMessage value) {}

        // SERIALIZATION FOR TYPE NotReadyMessage
        public static NotReadyMessage _Read_Mirror_NotReadyMessage(NetworkReader reader) => new NotReadyMessage{};
        public static void _Write_Mirror_NotReadyMessage(NetworkWriter writer, NotReadyMessage value) {}

        // SERIALIZATION FOR TYPE AddPlayerMessage
        public static AddPlayerMessage _Read_Mirror_AddPlayerMessage(NetworkReader reader) => new AddPlayerMessage{};
        public static void _Write_Mirror_AddPlayerMessage(NetworkWriter writer, AddPlayerMessage value) {}

        // SERIALIZATION FOR TYPE SceneMessage
        public static SceneMessage _Read_Mirror_SceneMessage(NetworkReader reader) => new SceneMessage{sceneName=reader.ReadString(), sceneOperation=_Read_Mirror_SceneOperation(reader), customHandling=reader.ReadBool()};
        /// <summary>
        /// The cast back accepts any byte, including a number that names no SceneOperation member,
        /// because C# does not check enum casts.
        /// </summary>
        public static SceneOperation _Read_Mirror_SceneOperation(NetworkReader reader) => (SceneOperation)reader.ReadByte();
        public static void _Write_Mirror_SceneMessage(NetworkWriter writer, SceneMessage value)
        {
            // The string goes first. Its size prefix is what lets the reader locate the operation
            // byte that follows.
            writer.WriteString(value.sceneName);
            // Routed through the byte writer below rather than WriteInt, so this enum costs one
            // byte on the wire, whereas the game enums further down cost a full int each.
            _Write_Mirror_SceneOperation(writer, value.sceneOperation);
            writer.WriteBool(value.customHandling);
        }
        /// <summary>
        /// The byte cast keeps only the low eight bits, so the enum's underlying values must stay
        /// within 0..255. A value of 256, for example, would arrive as 0.
        /// </summary>
        public static void _Write_Mirror_SceneOperation(NetworkWriter writer, SceneOperation value) => writer.WriteByte((byte)value);

        // SERIALIZATION FOR TYPE CommandMessage
        public static CommandMessage _Read_Mirror_CommandMessage(NetworkReader reader) => new CommandMessage{netId=reader.ReadUInt(), componentIndex=reader.ReadByte(), functionHash=reader.ReadUShort(), payload=reader.ReadBytesAndSizeSegment()};
        public static void _Write_Mirror_CommandMessage(NetworkWriter writer, CommandMessage value)
        {
            // The write order must stay netId, componentIndex, functionHash, payload, the same
            // order the initializer above reads.
            writer.WriteUInt(value.netId);
            writer.WriteByte(value.componentIndex);
            writer.WriteUShort(value.functionHash);
            // The payload is written as a size followed by that many bytes, so the reader takes
            // exactly this block and nothing past it.
            writer.WriteBytesAndSizeSegment(value.payload);
        }

        // SERIALIZATION FOR TYPE RpcMessage
        public static RpcMessage _Read_Mirror_RpcMessage(NetworkReader reader) => new RpcMessage{netId=reader.ReadUInt(), componentIndex=reader.ReadByte(), functionHash=reader.ReadUShort(), payload=reader.ReadBytesAndSizeSegment()};
        public static void _Write_Mirror_RpcMessage(NetworkWriter writer, RpcMessage value)
        {
            // Keep this order in step with _Read_Mirror_RpcMessage. netId and functionHash have
            // different widths, so a swap would misalign everything after them.
            writer.WriteUInt(value.netId);
            writer.WriteByte(value.componentIndex);
            writer.WriteUShort(value.functionHash);
            writer.WriteBytesAndSizeSegment(value.payload);
        }

        // SERIALIZATION FOR TYPE RpcBufferMessage
        public static RpcBufferMessage _Read_Mirror_RpcBufferMessage(NetworkReader reader) => new RpcBufferMessage{payload=reader.ReadBytesAndSizeSegment()};
        public static void _Write_Mirror_RpcBufferMessage(NetworkWriter writer, RpcBufferMessage value)
        {
            writer.WriteBytesAndSizeSegment(value.payload);
        }

        // SERIALIZATION FOR TYPE SpawnMessage
        public static SpawnMessage _Read_Mirror_SpawnMessage(NetworkReader reader) => new SpawnMessage{netId=reader.ReadUInt(), isLocalPlayer=reader.ReadBool(), isOwner=reader.ReadBool(), sceneId=reader.ReadULong(), assetId=reader.ReadUInt(), position=reader.ReadVector3(), rotation=reader.ReadQuaternion(), scale=reader.ReadVector3(), payload=reader.ReadBytesAndSizeSegment()};
        public static void _Write_Mirror_SpawnMessage(NetworkWriter writer, SpawnMessage value)
        {
            // The writes must follow the nine reads above one for one.
            writer.WriteUInt(value.netId);
            writer.WriteBool(value.isLocalPlayer);
            writer.WriteBool(value.isOwner);
            // sceneId is a ulong and assetId a uint. Changing the width of either on one side
            // shifts every later field, including the payload.
            writer.WriteULong(value.sceneId);
            writer.WriteUInt(value.assetId);
            // Position, rotation and scale are sent as Unity structs. Scale reuses the Vector3
            // writer used for position.
            writer.WriteVector3(value.position);
            writer.WriteQuaternion(value.rotation);
            writer.WriteVector3(value.scale);
            // The payload is last, after all the fixed fields, with its size written first.
            writer.WriteBytesAndSizeSegment(value.payload);
        }

        // SERIALIZATION FOR TYPE ChangeOwnerMessage
        public static ChangeOwnerMessage _Read_Mirror_ChangeOwnerMessage(NetworkReader reader) => new ChangeOwnerMessage{netId=reader.ReadUInt(), isOwner=reader.ReadBool(), isLocalPlayer=reader.ReadBool()};
        public static void _Write_Mirror_ChangeOwnerMessage(NetworkWriter writer, ChangeOwnerMessage value)
        {
            // Write order netId, isOwner, isLocalPlayer, matching the reader above.
            writer.WriteUInt(value.netId);
            writer.WriteBool(value.isOwner);
            writer.WriteBool(value.isLocalPlayer);
        }

        // SERIALIZATION FOR TYPE ObjectSpawnStartedMessage
        public static ObjectSpawnStartedMessage _Read_Mirror_ObjectSpawnStartedMessage(NetworkReader reader) => new ObjectSpawnStartedMessage{};
        /// <summary>
        /// Writes nothing. The matching finished message below has the same empty form.
        /// </summary>
        public static void _Write_Mirror_ObjectSpawnStartedMessage(NetworkWriter writer, ObjectSpawnStartedMessage value) {}

        // SERIALIZATION FOR TYPE ObjectSpawnFinishedMessage
        public static ObjectSpawnFinishedMessage _Read_Mirror_ObjectSpawnFinishedMessage(NetworkReader reader) => new ObjectSpawnFinishedMessage{};
        /// <summary>
        /// An empty body, paired with the reader above.
        /// </summary>
        public static void _Write_Mirror_ObjectSpawnFinishedMessage(NetworkWriter writer, ObjectSpawnFinishedMessage value) {}

        // SERIALIZATION FOR TYPE ObjectDestroyMessage
        public static ObjectDestroyMessage _Read_Mirror_ObjectDestroyMessage(NetworkReader reader) => new ObjectDestroyMessage{netId=reader.ReadUInt()};
        public static void _Write_Mirror_ObjectDestroyMessage(NetworkWriter writer, ObjectDestroyMessage value)
        {
            // A single uint. The read above must stay ReadUInt to match.
            writer.WriteUInt(value.netId);
        }

        // SERIALIZATION FOR TYPE ObjectHideMessage
        public static ObjectHideMessage _Read_Mirror_ObjectHideMessage(NetworkReader reader) => new ObjectHideMessage{netId=reader.ReadUInt()};
        public static void _Write_Mirror_ObjectHideMessage(NetworkWriter writer, ObjectHideMessage value)
        {
            // The same single uint as the destroy message.
            writer.WriteUInt(value.netId);
        }

        // SERIALIZATION FOR TYPE EntityStateMessage
        public static EntityStateMessage _Read_Mirror_EntityStateMessage(NetworkReader reader) => new EntityStateMessage{netId=reader.ReadUInt(), payload=reader.ReadBytesAndSizeSegment()};
        public static void _Write_Mirror_EntityStateMessage(NetworkWriter writer, EntityStateMessage value)
        {
            // The order netId then payload must match the reader above.
            writer.WriteUInt(value.netId);
            writer.WriteBytesAndSizeSegment(value.payload);
        }

        // SERIALIZATION FOR TYPE NetworkPingMessage
        public static NetworkPingMessage _Read_Mirror_NetworkPingMessage(NetworkReader reader) => new NetworkPingMessage{clientTime=reader.ReadDouble()};
        public static void _Write_Mirror_NetworkPingMessage(NetworkWriter writer, NetworkPingMessage value)
        {
            // Written at full double width. The reader above uses ReadDouble to match.
            writer.WriteDouble(value.clientTime);
        }

        // SERIALIZATION FOR TYPE NetworkPongMessage
        public static NetworkPongMessage _Read_Mirror_NetworkPongMessage(NetworkReader reader) => new NetworkPongMessage{clientTime=reader.ReadDouble()};
        public static void _Write_Mirror_NetworkPongMessage(NetworkWriter writer, NetworkPongMessage value)
        {
            // Keep this as WriteDouble. A narrower writer here would leave the ReadDouble above
            // short of bytes.
            writer.WriteDouble(value.clientTime);
        }

        // SERIALIZATION FOR TYPE SpawnDropStyle
        public static void _Write_SpawnDropStyle(NetworkWriter writer, SpawnDropStyle value) => writer.WriteInt((int)value);
        /// <summary>
        /// Defined next to SpawnDropStyle because SpawnValues carries both. It has its own Writer
        /// and Reader slot in InitReadWriters.
        /// </summary>
        public static void _Write_SpawnDropObjectStyle(NetworkWriter writer, SpawnDropObjectStyle value) => writer.WriteInt((int)value);
        /// <summary>
        /// The cast accepts any int, so an out-of-range number becomes an unnamed SpawnDropStyle
        /// rather than an error.
        /// </summary>
        public static SpawnDropStyle _Read_SpawnDropStyle(NetworkReader reader) => (SpawnDropStyle)reader.ReadInt();
        public static SpawnDropObjectStyle _Read_SpawnDropObjectStyle(NetworkReader reader) => (SpawnDropObjectStyle)reader.ReadInt();

        // SERIALIZATION FOR TYPE TrinketType
        public static void _Write_TrinketType(NetworkWriter writer, TrinketType value) => writer.WriteInt((int)value);
        /// <summary>
        /// The ReadArray&lt;TrinketType&gt; call below resolves each element through
        /// Reader&lt;TrinketType&gt;.read, which points here.
        /// </summary>
        public static TrinketType _Read_TrinketType(NetworkReader reader) => (TrinketType)reader.ReadInt();

        // SERIALIZATION FOR TYPE ChestValues
        public static void _Write_ChestValues(NetworkWriter writer, ChestValues value)
        {
            // Six fields in order: ChestIndex, Rarity, TrinketAmount, TrinketsToShow, the Trinkets
            // array, DespawnAfterTime. For example, a chest with three trinkets goes out as four
            // ints, then the array's length prefix and three ints, then one bool, and
            // _Read_ChestValues consumes them in exactly that sequence.
            writer.WriteInt(value.ChestIndex);
            // Rarity goes through _Write_RarityType, which SailorSpawnValues also uses, so
            // changing its width changes both layouts.
            _Write_RarityType(writer, value.Rarity);
            writer.WriteInt(value.TrinketAmount);
            writer.WriteInt(value.TrinketsToShow);
            // WriteArray writes its own element count. That count is independent of TrinketAmount
            // and TrinketsToShow, and nothing here checks that they agree.
            _Write_TrinketTypeArray(writer, value.Trinkets);
            // The trailing bool must stay last to match the final read in _Read_ChestValues.
            writer.WriteBool(value.DespawnAfterTime);
        }
        /// <summary>
        /// Shared by ChestValues and SailorSpawnValues, and also registered on its own for
        /// RarityType.
        /// </summary>
        public static void _Write_RarityType(NetworkWriter writer, RarityType value) => writer.WriteInt((int)value);
        /// <summary>
        /// Delegates to Mirror's WriteArray, which writes the length and then each element through
        /// Writer&lt;TrinketType&gt;.write.
        /// </summary>
        public static void _Write_TrinketTypeArray(NetworkWriter writer, TrinketType[] value) => writer.WriteArray(value);
        /// <summary>
        /// The initializer runs the reads top to bottom, so this field order is the wire order. It
        /// must match _Write_ChestValues exactly.
        /// </summary>
        public static ChestValues _Read_ChestValues(NetworkReader reader) => new ChestValues{ChestIndex=reader.ReadInt(), Rarity=_Read_RarityType(reader), TrinketAmount=reader.ReadInt(), TrinketsToShow=reader.ReadInt(), Trinkets=_Read_TrinketTypeArray(reader), DespawnAfterTime=reader.ReadBool()};
        /// <summary>
        /// Any int read here becomes a RarityType, whether or not it is a defined member.
        /// </summary>
        public static RarityType _Read_RarityType(NetworkReader reader) => (RarityType)reader.ReadInt();
        /// <summary>
        /// This works only once InitReadWriters has set Reader&lt;TrinketType&gt;.read, because
        /// ReadArray looks the element reader up there.
        /// </summary>
        public static TrinketType[] _Read_TrinketTypeArray(NetworkReader reader) => reader.ReadArray<TrinketType>();

        // SERIALIZATION FOR TYPE DamageNumberType
        public static void _Write_DamageNumberType(NetworkWriter writer, DamageNumberType value) => writer.WriteInt((int)value);
        /// <summary>
        /// Paired with the WriteInt above. Both sides must keep the same width.
        /// </summary>
        public static DamageNumberType _Read_DamageNumberType(NetworkReader reader) => (DamageNumberType)reader.ReadInt();

        // SERIALIZATION FOR TYPE SplitValues
        public static void _Write_SplitValues(NetworkWriter writer, SplitValues value)
        {
            // Seven fields: Boss, Health, SplitOnDeath, SplitScale, BigSprite, MoneyDropOnDeath,
            // CoinsDropOnDeath. Health is a float here while RaftValues sends its Health as an
            // int, so the two layouts cannot be swapped for each other.
            writer.WriteBool(value.Boss);
            writer.WriteFloat(value.Health);
            writer.WriteInt(value.SplitOnDeath);
            // SplitScale is a float between the int SplitOnDeath and the bool BigSprite. The
            // reader below follows the same float, int, float, bool pattern.
            writer.WriteFloat(value.SplitScale);
            writer.WriteBool(value.BigSprite);
            writer.WriteInt(value.MoneyDropOnDeath);
            // The last of the seven writes, matching the final ReadInt in _Read_SplitValues.
            writer.WriteInt(value.CoinsDropOnDeath);
        }
        /// <summary>
        /// Reads in write order. Moving Health after SplitOnDeath here only would read int bits as
        /// a float and float bits as an int without any error.
        /// </summary>
        public static SplitValues _Read_SplitValues(NetworkReader reader) => new SplitValues{Boss=reader.ReadBool(), Health=reader.ReadFloat(), SplitOnDeath=reader.ReadInt(), SplitScale=reader.ReadFloat(), BigSprite=reader.ReadBool(), MoneyDropOnDeath=reader.ReadInt(), CoinsDropOnDeath=reader.ReadInt()};

        // SERIALIZATION FOR TYPE StatusEffectState
        public static void _Write_StatusEffectState(NetworkWriter writer, StatusEffectState value) => writer.WriteInt((int)value);
        /// <summary>
        /// Used directly by _Read_BulletValues as well as through the
        /// Reader&lt;StatusEffectState&gt; slot.
        /// </summary>
        public static StatusEffectState _Read_StatusEffectState(NetworkReader reader) => (StatusEffectState)reader.ReadInt();

        // SERIALIZATION FOR TYPE BluejayState
        public static void _Write_BluejayState(NetworkWriter writer, BluejayState value) => writer.WriteInt((int)value);
        public static BluejayState _Read_BluejayState(NetworkReader reader) => (BluejayState)reader.ReadInt();

        // SERIALIZATION FOR TYPE SeagullState
        public static void _Write_SeagullState(NetworkWriter writer, SeagullState value) => writer.WriteInt((int)value);
        public static SeagullState _Read_SeagullState(NetworkReader reader) => (SeagullState)reader.ReadInt();

        // SERIALIZATION FOR TYPE CoolerState
        public static void _Write_CoolerState(NetworkWriter writer, CoolerState value) => writer.WriteInt((int)value);
        public static CoolerState _Read_CoolerState(NetworkReader reader) => (CoolerState)reader.ReadInt();

        // SERIALIZATION FOR TYPE DolphinState
        public static void _Write_DolphinState(NetworkWriter writer, DolphinState value) => writer.WriteInt((int)value);
        public static DolphinState _Read_DolphinState(NetworkReader reader) => (DolphinState)reader.ReadInt();

        // SERIALIZATION FOR TYPE FridgeState
        public static void _Write_FridgeState(NetworkWriter writer, FridgeState value) => writer.WriteInt((int)value);
        public static FridgeState _Read_FridgeState(NetworkReader reader) => (FridgeState)reader.ReadInt();

        // SERIALIZATION FOR TYPE OtterShotType
        public static void _Write_OtterShotType(NetworkWriter writer, OtterShotType value) => writer.WriteInt((int)value);
        public static OtterShotType _Read_OtterShotType(NetworkReader reader) => (OtterShotType)reader.ReadInt();

        // SERIALIZATION FOR TYPE OtterState
        public static void _Write_OtterState(NetworkWriter writer, OtterState value) => writer.WriteInt((int)value);
        public static OtterState _Read_OtterState(NetworkReader reader) => (OtterState)reader.ReadInt();

        // SERIALIZATION FOR TYPE KrakenState
        public static void _Write_KrakenState(NetworkWriter writer, KrakenState value) => writer.WriteInt((int)value);
        public static KrakenState _Read_KrakenState(NetworkReader reader) => (KrakenState)reader.ReadInt();

        // SERIALIZATION FOR TYPE SuperKrakenState
        public static void _Write_SuperKrakenState(NetworkWriter writer, SuperKrakenState value) => writer.WriteInt((int)value);

        // SERIALIZATION FOR TYPE BossPhaseState
        public static void _Write_BossPhaseState(NetworkWriter writer, BossPhaseState value) => writer.WriteInt((int)value);
        /// <summary>
        /// These two readers sit after both writers. Placement has no effect, because
        /// InitReadWriters pairs each reader with its writer by type.
        /// </summary>
        public static SuperKrakenState _Read_SuperKrakenState(NetworkReader reader) => (SuperKrakenState)reader.ReadInt();
        /// <summary>
        /// Reads the int written by _Write_BossPhaseState.
        /// </summary>
        public static BossPhaseState _Read_BossPhaseState(NetworkReader reader) => (BossPhaseState)reader.ReadInt();

        // SERIALIZATION FOR TYPE SuperKrakenTentacleState
        public static void _Write_SuperKrakenTentacleState(NetworkWriter writer, SuperKrakenTentacleState value) => writer.WriteInt((int)value);
        public static SuperKrakenTentacleState _Read_SuperKrakenTentacleState(NetworkReader reader) => (SuperKrakenTentacleState)reader.ReadInt();

        // SERIALIZATION FOR TYPE CrabState
        public static void _Write_CrabState(NetworkWriter writer, CrabState value) => writer.WriteInt((int)value);
        public static CrabState _Read_CrabState(NetworkReader reader) => (CrabState)reader.ReadInt();

        // SERIALIZATION FOR TYPE EelState
        public static void _Write_EelState(NetworkWriter writer, EelState value) => writer.WriteInt((int)value);
        public static EelState _Read_EelState(NetworkReader reader) => (EelState)reader.ReadInt();

        // SERIALIZATION FOR TYPE SodaBottleState
        public static void _Write_SodaBottleState(NetworkWriter writer, SodaBottleState value) => writer.WriteInt((int)value);
        public static SodaBottleState _Read_SodaBottleState(NetworkReader reader) => (SodaBottleState)reader.ReadInt();

        // SERIALIZATION FOR TYPE SharkState
        public static void _Write_SharkState(NetworkWriter writer, SharkState value) => writer.WriteInt((int)value);
        public static SharkState _Read_SharkState(NetworkReader reader) => (SharkState)reader.ReadInt();

        // SERIALIZATION FOR TYPE SodaSharkState
        public static void _Write_SodaSharkState(NetworkWriter writer, SodaSharkState value) => writer.WriteInt((int)value);
        public static SodaSharkState _Read_SodaSharkState(NetworkReader reader) => (SodaSharkState)reader.ReadInt();

        // SERIALIZATION FOR TYPE GodOnionState
        public static void _Write_GodOnionState(NetworkWriter writer, GodOnionState value) => writer.WriteInt((int)value);
        public static GodOnionState _Read_GodOnionState(NetworkReader reader) => (GodOnionState)reader.ReadInt();

        // SERIALIZATION FOR TYPE TBPigState
        public static void _Write_TBPigState(NetworkWriter writer, TBPigState value) => writer.WriteInt((int)value);
        public static TBPigState _Read_TBPigState(NetworkReader reader) => (TBPigState)reader.ReadInt();

        // SERIALIZATION FOR TYPE BulletPackage
        public static void _Write_BulletPackage(NetworkWriter writer, BulletPackage value)
        {
            // The package is nothing but its BulletValues array, so its wire form is the array's
            // length prefix followed by each bullet's fields.
            _Write_BulletValuesArray(writer, value.BulletValues);
        }
        /// <summary>
        /// WriteArray serializes each element through Writer&lt;BulletValues&gt;.write, which
        /// InitReadWriters points at _Write_BulletValues.
        /// </summary>
        public static void _Write_BulletValuesArray(NetworkWriter writer, BulletValues[] value) => writer.WriteArray(value);

        // SERIALIZATION FOR TYPE BulletValues
        public static void _Write_BulletValues(NetworkWriter writer, BulletValues value)
        {
            // Twelve fields in order: Real, LocalPlayer, PlayerIndex, AttackIndex, BaseDamage,
            // Speed, Angle, Charge, SpawnPos, OffsetPos, Critical, StatusEffect. None has a
            // variable length, so every bullet occupies the same number of bytes, and a package of
            // N bullets costs N records plus the array prefix.
            writer.WriteBool(value.Real);
            writer.WriteBool(value.LocalPlayer);
            writer.WriteInt(value.PlayerIndex);
            writer.WriteInt(value.AttackIndex);
            // Four floats in a row (BaseDamage, Speed, Angle, Charge). A swap among them on one
            // side would not fail; it would just mislabel the values.
            writer.WriteFloat(value.BaseDamage);
            writer.WriteFloat(value.Speed);
            writer.WriteFloat(value.Angle);
            writer.WriteFloat(value.Charge);
            // Both positions are Vector2, so only x and y are sent.
            writer.WriteVector2(value.SpawnPos);
            writer.WriteVector2(value.OffsetPos);
            writer.WriteBool(value.Critical);
            // The trailing status enum goes through the shared int writer.
            _Write_StatusEffectState(writer, value.StatusEffect);
        }
        /// <summary>
        /// Reads just the array. It relies on Reader&lt;BulletValues&gt;.read having been set
        /// before any package arrives.
        /// </summary>
        public static BulletPackage _Read_BulletPackage(NetworkReader reader) => new BulletPackage{BulletValues=_Read_BulletValuesArray(reader)};
        /// <summary>
        /// ReadArray builds each element with _Read_BulletValues through the registered slot.
        /// </summary>
        public static BulletValues[] _Read_BulletValuesArray(NetworkReader reader) => reader.ReadArray<BulletValues>();
        /// <summary>
        /// Reads the twelve fields in write order. Because initializers run top to bottom, moving
        /// Angle before Speed here only would silently swap those two floats.
        /// </summary>
        public static BulletValues _Read_BulletValues(NetworkReader reader) => new BulletValues{Real=reader.ReadBool(), LocalPlayer=reader.ReadBool(), PlayerIndex=reader.ReadInt(), AttackIndex=reader.ReadInt(), BaseDamage=reader.ReadFloat(), Speed=reader.ReadFloat(), Angle=reader.ReadFloat(), Charge=reader.ReadFloat(), SpawnPos=reader.ReadVector2(), OffsetPos=reader.ReadVector2(), Critical=reader.ReadBool(), StatusEffect=_Read_StatusEffectState(reader)};

        // SERIALIZATION FOR TYPE LivingState
        public static void _Write_LivingState(NetworkWriter writer, LivingState value) => writer.WriteInt((int)value);

        // SERIALIZATION FOR TYPE CommandState
        public static void _Write_CommandState(NetworkWriter writer, CommandState value) => writer.WriteInt((int)value);

        // SERIALIZATION FOR TYPE FlashState
        public static void _Write_FlashState(NetworkWriter writer, FlashState value) => writer.WriteInt((int)value);
        /// <summary>
        /// The three readers for LivingState, CommandState and FlashState come after their writers.
        /// Each casts an int back to its enum unchecked.
        /// </summary>
        public static LivingState _Read_LivingState(NetworkReader reader) => (LivingState)reader.ReadInt();
        public static CommandState _Read_CommandState(NetworkReader reader) => (CommandState)reader.ReadInt();
        public static FlashState _Read_FlashState(NetworkReader reader) => (FlashState)reader.ReadInt();

        // SERIALIZATION FOR TYPE NPCType
        public static void _Write_NPCType(NetworkWriter writer, NPCType value) => writer.WriteInt((int)value);
        public static NPCType _Read_NPCType(NetworkReader reader) => (NPCType)reader.ReadInt();

        // SERIALIZATION FOR TYPE GroundState
        public static void _Write_GroundState(NetworkWriter writer, GroundState value) => writer.WriteInt((int)value);
        public static GroundState _Read_GroundState(NetworkReader reader) => (GroundState)reader.ReadInt();

        // SERIALIZATION FOR TYPE EggAnimalType
        public static void _Write_EggAnimalType(NetworkWriter writer, EggAnimalType value) => writer.WriteInt((int)value);
        public static EggAnimalType _Read_EggAnimalType(NetworkReader reader) => (EggAnimalType)reader.ReadInt();

        // SERIALIZATION FOR TYPE EggAnimalState
        public static void _Write_EggAnimalState(NetworkWriter writer, EggAnimalState value) => writer.WriteInt((int)value);
        public static EggAnimalState _Read_EggAnimalState(NetworkReader reader) => (EggAnimalState)reader.ReadInt();

        // SERIALIZATION FOR TYPE RaftType
        public static void _Write_RaftType(NetworkWriter writer, RaftType value) => writer.WriteInt((int)value);
        public static RaftType _Read_RaftType(NetworkReader reader) => (RaftType)reader.ReadInt();

        // SERIALIZATION FOR TYPE PingPopupType
        public static void _Write_PingPopupType(NetworkWriter writer, PingPopupType value) => writer.WriteInt((int)value);
        public static PingPopupType _Read_PingPopupType(NetworkReader reader) => (PingPopupType)reader.ReadInt();

        // SERIALIZATION FOR TYPE PlayerAniState
        public static void _Write_PlayerAniState(NetworkWriter writer, PlayerAniState value) => writer.WriteInt((int)value);
        /// <summary>
        /// An int on the wire. Its reader is two lines down.
        /// </summary>
        public static void _Write_ActiveAbilityState(NetworkWriter writer, ActiveAbilityState value) => writer.WriteInt((int)value);
        /// <summary>
        /// Reads the int written by _Write_PlayerAniState.
        /// </summary>
        public static PlayerAniState _Read_PlayerAniState(NetworkReader reader) => (PlayerAniState)reader.ReadInt();
        public static ActiveAbilityState _Read_ActiveAbilityState(NetworkReader reader) => (ActiveAbilityState)reader.ReadInt();

        // SERIALIZATION FOR TYPE PlayerHealType
        public static void _Write_PlayerHealType(NetworkWriter writer, PlayerHealType value) => writer.WriteInt((int)value);
        public static PlayerHealType _Read_PlayerHealType(NetworkReader reader) => (PlayerHealType)reader.ReadInt();

        // SERIALIZATION FOR TYPE ShopItemType
        public static void _Write_ShopItemType(NetworkWriter writer, ShopItemType value) => writer.WriteInt((int)value);
        public static ShopItemType _Read_ShopItemType(NetworkReader reader) => (ShopItemType)reader.ReadInt();

        // SERIALIZATION FOR TYPE WeaponType
        public static void _Write_WeaponType(NetworkWriter writer, WeaponType value) => writer.WriteInt((int)value);
        public static WeaponType _Read_WeaponType(NetworkReader reader) => (WeaponType)reader.ReadInt();

        // SERIALIZATION FOR TYPE MercenaryState
        public static void _Write_MercenaryState(NetworkWriter writer, MercenaryState value) => writer.WriteInt((int)value);
        public static MercenaryState _Read_MercenaryState(NetworkReader reader) => (MercenaryState)reader.ReadInt();

        // SERIALIZATION FOR TYPE SailorSpawnValues
        public static void _Write_SailorSpawnValues(NetworkWriter writer, SailorSpawnValues value)
        {
            // Five fields, all int-sized: SailorIndex, SailorType, PlayerIndex, Rarity, BiomeType.
            // Three of them are enums going through their own writers, so the record has a fixed
            // size of five ints.
            writer.WriteInt(value.SailorIndex);
            _Write_SailorType(writer, value.SailorType);
            writer.WriteInt(value.PlayerIndex);
            // Reuses the RarityType writer that ChestValues also uses.
            _Write_RarityType(writer, value.Rarity);
            _Write_BiomeType(writer, value.BiomeType);
        }
        /// <summary>
        /// Used inside SailorSpawnValues and also registered for SailorType on its own.
        /// </summary>
        public static void _Write_SailorType(NetworkWriter writer, SailorType value) => writer.WriteInt((int)value);
        /// <summary>
        /// Used inside SailorSpawnValues and also registered for BiomeType.
        /// </summary>
        public static void _Write_BiomeType(NetworkWriter writer, BiomeType value) => writer.WriteInt((int)value);
        /// <summary>
        /// Reads in the write order above. Any int read for an enum field is cast without checking.
        /// </summary>
        public static SailorSpawnValues _Read_SailorSpawnValues(NetworkReader reader) => new SailorSpawnValues{SailorIndex=reader.ReadInt(), SailorType=_Read_SailorType(reader), PlayerIndex=reader.ReadInt(), Rarity=_Read_RarityType(reader), BiomeType=_Read_BiomeType(reader)};
        public static SailorType _Read_SailorType(NetworkReader reader) => (SailorType)reader.ReadInt();
        public static BiomeType _Read_BiomeType(NetworkReader reader) => (BiomeType)reader.ReadInt();

        // SERIALIZATION FOR TYPE SailorState
        public static void _Write_SailorState(NetworkWriter writer, SailorState value) => writer.WriteInt((int)value);
        public static SailorState _Read_SailorState(NetworkReader reader) => (SailorState)reader.ReadInt();

        // SERIALIZATION FOR TYPE ShopTableType
        public static void _Write_ShopTableType(NetworkWriter writer, ShopTableType value) => writer.WriteInt((int)value);
        /// <summary>
        /// An int-cast enum whose reader sits two lines below.
        /// </summary>
        public static void _Write_ShopEventType(NetworkWriter writer, ShopEventType value) => writer.WriteInt((int)value);
        public static ShopTableType _Read_ShopTableType(NetworkReader reader) => (ShopTableType)reader.ReadInt();
        public static ShopEventType _Read_ShopEventType(NetworkReader reader) => (ShopEventType)reader.ReadInt();

        // SERIALIZATION FOR TYPE ShopkeeperType
        public static void _Write_ShopkeeperType(NetworkWriter writer, ShopkeeperType value) => writer.WriteInt((int)value);
        public static ShopkeeperType _Read_ShopkeeperType(NetworkReader reader) => (ShopkeeperType)reader.ReadInt();

        /// <summary>
        /// The reader is placed before the writer. Both use the order Type, Phase, PlayerIndex,
        /// Health, Progress, with Health an int and Progress a float.
        /// </summary>
        public static RaftValues _Read_RaftValues(NetworkReader reader) => new RaftValues{Type=_Read_RaftType(reader), Phase=_Read_RaftPhase(reader), PlayerIndex=reader.ReadInt(), Health=reader.ReadInt(), Progress=reader.ReadFloat()};
        /// <summary>
        /// Reads the int written by _Write_RaftPhase.
        /// </summary>
        public static RaftPhase _Read_RaftPhase(NetworkReader reader) => (RaftPhase)reader.ReadInt();
        public static void _Write_RaftValues(NetworkWriter writer, RaftValues value)
        {
            // Type and Phase go through their enum writers and so cost an int each.
            _Write_RaftType(writer, value.Type);
            _Write_RaftPhase(writer, value.Phase);
            writer.WriteInt(value.PlayerIndex);
            writer.WriteInt(value.Health);
            // Progress is the only float and comes last, matching the final ReadFloat in
            // _Read_RaftValues.
            writer.WriteFloat(value.Progress);
        }
        /// <summary>
        /// An int cast, like the other game enums.
        /// </summary>
        public static void _Write_RaftPhase(NetworkWriter writer, RaftPhase value) => writer.WriteInt((int)value);

        // SERIALIZATION FOR TYPE SpecialRaftBuildType
        public static void _Write_SpecialRaftBuildType(NetworkWriter writer, SpecialRaftBuildType value) => writer.WriteInt((int)value);
        public static SpecialRaftBuildType _Read_SpecialRaftBuildType(NetworkReader reader) => (SpecialRaftBuildType)reader.ReadInt();

        // SERIALIZATION FOR TYPE EnemyType
        public static void _Write_EnemyType(NetworkWriter writer, EnemyType value) => writer.WriteInt((int)value);
        public static EnemyType _Read_EnemyType(NetworkReader reader) => (EnemyType)reader.ReadInt();

        // SERIALIZATION FOR TYPE BiomeEventType
        public static void _Write_BiomeEventType(NetworkWriter writer, BiomeEventType value) => writer.WriteInt((int)value);
        public static BiomeEventType _Read_BiomeEventType(NetworkReader reader) => (BiomeEventType)reader.ReadInt();

        // SERIALIZATION FOR TYPE CompassChoiceState
        public static void _Write_CompassChoiceState(NetworkWriter writer, CompassChoiceState value) => writer.WriteInt((int)value);
        public static CompassChoiceState _Read_CompassChoiceState(NetworkReader reader) => (CompassChoiceState)reader.ReadInt();

        // SERIALIZATION FOR TYPE GameOverType
        public static void _Write_GameOverType(NetworkWriter writer, GameOverType value) => writer.WriteInt((int)value);
        public static GameOverType _Read_GameOverType(NetworkReader reader) => (GameOverType)reader.ReadInt();

        // SERIALIZATION FOR TYPE TextLogMessageType
        public static void _Write_TextLogMessageType(NetworkWriter writer, TextLogMessageType value) => writer.WriteInt((int)value);
        public static TextLogMessageType _Read_TextLogMessageType(NetworkReader reader) => (TextLogMessageType)reader.ReadInt();

        // SERIALIZATION FOR TYPE RunModType
        public static void _Write_RunModType(NetworkWriter writer, RunModType value) => writer.WriteInt((int)value);
        public static RunModType _Read_RunModType(NetworkReader reader) => (RunModType)reader.ReadInt();

        // SERIALIZATION FOR TYPE CameraTargetType
        public static void _Write_CameraTargetType(NetworkWriter writer, CameraTargetType value) => writer.WriteInt((int)value);
        public static CameraTargetType _Read_CameraTargetType(NetworkReader reader) => (CameraTargetType)reader.ReadInt();

        // SERIALIZATION FOR TYPE ChallengeType
        public static void _Write_ChallengeType(NetworkWriter writer, ChallengeType value) => writer.WriteInt((int)value);
        public static ChallengeType _Read_ChallengeType(NetworkReader reader) => (ChallengeType)reader.ReadInt();

        /// <summary>
        /// EnemyName and ExtraDestroyEffectType follow the same int-cast pattern. Both are
        /// registered in InitReadWriters.
        /// </summary>
        public static void _Write_EnemyName(NetworkWriter writer, EnemyName value) => writer.WriteInt((int)value);
        public static void _Write_ExtraDestroyEffectType(NetworkWriter writer, ExtraDestroyEffectType value) => writer.WriteInt((int)value);
        /// <summary>
        /// Any int read here becomes an EnemyName, whether or not it is a defined member.
        /// </summary>
        public static EnemyName _Read_EnemyName(NetworkReader reader) => (EnemyName)reader.ReadInt();
        public static ExtraDestroyEffectType _Read_ExtraDestroyEffectType(NetworkReader reader) => (ExtraDestroyEffectType)reader.ReadInt();

        // SERIALIZATION FOR TYPE SpawnValues
        public static void _Write_SpawnValues(NetworkWriter writer, SpawnValues value)
        {
            // The order is SpawnPoint (Vector3), DropStyle, AirDirection (Vector2), DropSpeedType.
            // The two enums use different writers, so they cannot be swapped even though both are
            // ints.
            writer.WriteVector3(value.SpawnPoint);
            _Write_SpawnDropStyle(writer, value.DropStyle);
            writer.WriteVector2(value.AirDirection);
            // DropSpeedType is typed SpawnDropObjectStyle, not SpawnDropStyle, and goes through
            // that type's writer.
            _Write_SpawnDropObjectStyle(writer, value.DropSpeedType);
        }
        /// <summary>
        /// Reads in the same four-field order. The vector widths must match the writer: a Vector3
        /// first, then a Vector2.
        /// </summary>
        public static SpawnValues _Read_SpawnValues(NetworkReader reader) => new SpawnValues{SpawnPoint=reader.ReadVector3(), DropStyle=_Read_SpawnDropStyle(reader), AirDirection=reader.ReadVector2(), DropSpeedType=_Read_SpawnDropObjectStyle(reader)};

        // SERIALIZATION FOR TYPE RoomPlayerProperties
        public static RoomPlayerProperties _Read_RoomPlayerProperties(NetworkReader reader) => new RoomPlayerProperties{IsPlaying=reader.ReadBool(), IsHost=reader.ReadBool(), IsReady=reader.ReadBool(), PlayerIndex=reader.ReadInt(), LocalIndex=reader.ReadInt(), PlayerName=reader.ReadString(), CreatingHubPlayer=reader.ReadBool(), CharacterLevel=reader.ReadInt(), CharacterIndex=reader.ReadInt(), SkinIndex=reader.ReadInt(), WeaponIndex=reader.ReadInt(), HammerIndex=reader.ReadInt(), BannerIndex=reader.ReadInt(), EmoteIndexes=_Read_Int32Array(reader)};
        /// <summary>
        /// ReadArray&lt;int&gt; resolves each element through Reader&lt;int&gt;.read, which
        /// InitReadWriters sets among its primitive slots.
        /// </summary>
        public static int[] _Read_Int32Array(NetworkReader reader) => reader.ReadArray<int>();
        public static void _Write_RoomPlayerProperties(NetworkWriter writer, RoomPlayerProperties value)
        {
            // Fourteen fields in order, ending with the EmoteIndexes array. The reader above lists
            // them in the same sequence, and both must change together.
            writer.WriteBool(value.IsPlaying);
            writer.WriteBool(value.IsHost);
            writer.WriteBool(value.IsReady);
            writer.WriteInt(value.PlayerIndex);
            writer.WriteInt(value.LocalIndex);
            // PlayerName is the only variable-length field before the array. Its size prefix tells
            // the reader where CreatingHubPlayer starts.
            writer.WriteString(value.PlayerName);
            writer.WriteBool(value.CreatingHubPlayer);
            writer.WriteInt(value.CharacterLevel);
            writer.WriteInt(value.CharacterIndex);
            writer.WriteInt(value.SkinIndex);
            writer.WriteInt(value.WeaponIndex);
            writer.WriteInt(value.HammerIndex);
            writer.WriteInt(value.BannerIndex);
            // The array is last, so its length prefix and elements follow BannerIndex directly.
            _Write_Int32Array(writer, value.EmoteIndexes);
        }
        /// <summary>
        /// Delegates to WriteArray, which writes each element through Writer&lt;int&gt;.write.
        /// </summary>
        public static void _Write_Int32Array(NetworkWriter writer, int[] value) => writer.WriteArray(value);

        /// <summary>
        /// Unity runs this once on its own before the first scene loads, so the slots are filled
        /// before any scene object serializes. Each line is a plain assignment to a static field of
        /// a generic class, one field per T, so assigning the same T twice would leave only the
        /// later delegate in place.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void InitReadWriters()
        {
            // Primitive and Unity types map onto NetworkWriter's built-in methods.
            Writer<byte>.write = (w, v) => w.WriteByte(v);
            // A nullable type such as byte? is a separate generic instantiation from byte, so it
            // needs its own slot and its own writer.
            Writer<byte?>.write = (w, v) => w.WriteByteNullable(v);
            Writer<sbyte>.write = (w, v) => w.WriteSByte(v);
            Writer<sbyte?>.write = (w, v) => w.WriteSByteNullable(v);
            Writer<char>.write = (w, v) => w.WriteChar(v);
            Writer<char?>.write = (w, v) => w.WriteCharNullable(v);
            Writer<bool>.write = (w, v) => w.WriteBool(v);
            Writer<bool?>.write = (w, v) => w.WriteBoolNullable(v);
            Writer<short>.write = (w, v) => w.WriteShort(v);
            Writer<short?>.write = (w, v) => w.WriteShortNullable(v);
            Writer<ushort>.write = (w, v) => w.WriteUShort(v);
            Writer<ushort?>.write = (w, v) => w.WriteUShortNullable(v);
            Writer<int>.write = (w, v) => w.WriteInt(v);
            Writer<int?>.write = (w, v) => w.WriteIntNullable(v);
            Writer<uint>.write = (w, v) => w.WriteUInt(v);
            Writer<uint?>.write = (w, v) => w.WriteUIntNullable(v);
            Writer<long>.write = (w, v) => w.WriteLong(v);
            Writer<long?>.write = (w, v) => w.WriteLongNullable(v);
            Writer<ulong>.write = (w, v) => w.WriteULong(v);
            Writer<ulong?>.write = (w, v) => w.WriteULongNullable(v);
            Writer<float>.write = (w, v) => w.WriteFloat(v);
            Writer<float?>.write = (w, v) => w.WriteFloatNullable(v);
            Writer<double>.write = (w, v) => w.WriteDouble(v);
            Writer<double?>.write = (w, v) => w.WriteDoubleNullable(v);
            Writer<decimal>.write = (w, v) => w.WriteDecimal(v);
            Writer<decimal?>.write = (w, v) => w.WriteDecimalNullable(v);
            // Used by SceneMessage and RoomPlayerProperties through the direct WriteString calls
            // above, and by any generic write of a string through this slot.
            Writer<string>.write = (w, v) => w.WriteString(v);
            // ArraySegment<byte> and byte[] get separate slots. Message payloads above use the
            // segment form.
            Writer<ArraySegment<byte>>.write = (w, v) => w.WriteBytesAndSizeSegment(v);
            Writer<byte[]>.write = (w, v) => w.WriteBytesAndSize(v);
            Writer<Vector2>.write = (w, v) => w.WriteVector2(v);
            Writer<Vector2?>.write = (w, v) => w.WriteVector2Nullable(v);
            Writer<Vector3>.write = (w, v) => w.WriteVector3(v);
            Writer<Vector3?>.write = (w, v) => w.WriteVector3Nullable(v);
            Writer<Vector4>.write = (w, v) => w.WriteVector4(v);
            Writer<Vector4?>.write = (w, v) => w.WriteVector4Nullable(v);
            Writer<Vector2Int>.write = (w, v) => w.WriteVector2Int(v);
            Writer<Vector2Int?>.write = (w, v) => w.WriteVector2IntNullable(v);
            Writer<Vector3Int>.write = (w, v) => w.WriteVector3Int(v);
            Writer<Vector3Int?>.write = (w, v) => w.WriteVector3IntNullable(v);
            Writer<Color>.write = (w, v) => w.WriteColor(v);
            Writer<Color?>.write = (w, v) => w.WriteColorNullable(v);
            Writer<Color32>.write = (w, v) => w.WriteColor32(v);
            Writer<Color32?>.write = (w, v) => w.WriteColor32Nullable(v);
            Writer<Quaternion>.write = (w, v) => w.WriteQuaternion(v);
            Writer<Quaternion?>.write = (w, v) => w.WriteQuaternionNullable(v);
            Writer<Rect>.write = (w, v) => w.WriteRect(v);
            Writer<Rect?>.write = (w, v) => w.WriteRectNullable(v);
            Writer<Plane>.write = (w, v) => w.WritePlane(v);
            Writer<Plane?>.write = (w, v) => w.WritePlaneNullable(v);
            Writer<Ray>.write = (w, v) => w.WriteRay(v);
            Writer<Ray?>.write = (w, v) => w.WriteRayNullable(v);
            Writer<Matrix4x4>.write = (w, v) => w.WriteMatrix4x4(v);
            Writer<Matrix4x4?>.write = (w, v) => w.WriteMatrix4x4Nullable(v);
            Writer<Guid>.write = (w, v) => w.WriteGuid(v);
            Writer<Guid?>.write = (w, v) => w.WriteGuidNullable(v);
            // These reference-type writers are NetworkWriter methods. The reader list registers
            // their counterparts by type.
            Writer<NetworkIdentity>.write = (w, v) => w.WriteNetworkIdentity(v);
            Writer<NetworkBehaviour>.write = (w, v) => w.WriteNetworkBehaviour(v);
            Writer<Transform>.write = (w, v) => w.WriteTransform(v);
            Writer<GameObject>.write = (w, v) => w.WriteGameObject(v);
            Writer<global::System.Uri>.write = (w, v) => w.WriteUri(v);
            Writer<Texture2D>.write = (w, v) => w.WriteTexture2D(v);
            Writer<Sprite>.write = (w, v) => w.WriteSprite(v);
            Writer<DateTime>.write = (w, v) => w.WriteDateTime(v);
            Writer<DateTime?>.write = (w, v) => w.WriteDateTimeNullable(v);
            // From here the slots use method groups rather than lambdas. Each method must have the
            // (NetworkWriter, T) shape that the slot's delegate expects.
            Writer<global::Mirror.TimeSnapshotMessage>.write = _Write_Mirror_TimeSnapshotMessage;
            Writer<global::Mirror.ReadyMessage>.write = _Write_Mirror_ReadyMessage;
            Writer<global::Mirror.NotReadyMessage>.write = _Write_Mirror_NotReadyMessage;
            Writer<global::Mirror.AddPlayerMessage>.write = _Write_Mirror_AddPlayerMessage;
            Writer<global::Mirror.SceneMessage>.write = _Write_Mirror_SceneMessage;
            // SceneOperation gets its own slot too, so a generic write of the enum also uses the
            // one-byte form.
            Writer<global::Mirror.SceneOperation>.write = _Write_Mirror_SceneOperation;
            Writer<global::Mirror.CommandMessage>.write = _Write_Mirror_CommandMessage;
            Writer<global::Mirror.RpcMessage>.write = _Write_Mirror_RpcMessage;
            Writer<global::Mirror.RpcBufferMessage>.write = _Write_Mirror_RpcBufferMessage;
            Writer<global::Mirror.SpawnMessage>.write = _Write_Mirror_SpawnMessage;
            Writer<global::Mirror.ChangeOwnerMessage>.write = _Write_Mirror_ChangeOwnerMessage;
            Writer<global::Mirror.ObjectSpawnStartedMessage>.write = _Write_Mirror_ObjectSpawnStartedMessage;
            Writer<global::Mirror.ObjectSpawnFinishedMessage>.write = _Write_Mirror_ObjectSpawnFinishedMessage;
            Writer<global::Mirror.ObjectDestroyMessage>.write = _Write_Mirror_ObjectDestroyMessage;
            Writer<global::Mirror.ObjectHideMessage>.write = _Write_Mirror_ObjectHideMessage;
            Writer<global::Mirror.EntityStateMessage>.write = _Write_Mirror_EntityStateMessage;
            Writer<global::Mirror.NetworkPingMessage>.write = _Write_Mirror_NetworkPingMessage;
            Writer<global::Mirror.NetworkPongMessage>.write = _Write_Mirror_NetworkPongMessage;
            // The game's own types start here. Each points at the int-cast or struct writer
            // defined above.
            Writer<global::SpawnDropStyle>.write = _Write_SpawnDropStyle;
            Writer<global::SpawnDropObjectStyle>.write = _Write_SpawnDropObjectStyle;
            Writer<global::TrinketType>.write = _Write_TrinketType;
            Writer<global::ChestValues>.write = _Write_ChestValues;
            Writer<global::RarityType>.write = _Write_RarityType;
            // A TrinketType array written through this slot still needs Writer<TrinketType> to be
            // set for its elements, and that is done a few lines earlier in this method.
            Writer<global::TrinketType[]>.write = _Write_TrinketTypeArray;
            Writer<global::DamageNumberType>.write = _Write_DamageNumberType;
            Writer<global::SplitValues>.write = _Write_SplitValues;
            Writer<global::StatusEffectState>.write = _Write_StatusEffectState;
            Writer<global::BluejayState>.write = _Write_BluejayState;
            Writer<global::SeagullState>.write = _Write_SeagullState;
            Writer<global::CoolerState>.write = _Write_CoolerState;
            Writer<global::DolphinState>.write = _Write_DolphinState;
            Writer<global::FridgeState>.write = _Write_FridgeState;
            Writer<global::OtterShotType>.write = _Write_OtterShotType;
            Writer<global::OtterState>.write = _Write_OtterState;
            Writer<global::KrakenState>.write = _Write_KrakenState;
            Writer<global::SuperKrakenState>.write = _Write_SuperKrakenState;
            Writer<global::BossPhaseState>.write = _Write_BossPhaseState;
            Writer<global::SuperKrakenTentacleState>.write = _Write_SuperKrakenTentacleState;
            Writer<global::CrabState>.write = _Write_CrabState;
            Writer<global::EelState>.write = _Write_EelState;
            Writer<global::SodaBottleState>.write = _Write_SodaBottleState;
            Writer<global::SharkState>.write = _Write_SharkState;
            Writer<global::SodaSharkState>.write = _Write_SodaSharkState;
            Writer<global::GodOnionState>.write = _Write_GodOnionState;
            Writer<global::TBPigState>.write = _Write_TBPigState;
            // BulletPackage, its array and its element type are all registered, so any of the
            // three can be written generically.
            Writer<global::BulletPackage>.write = _Write_BulletPackage;
            Writer<global::BulletValues[]>.write = _Write_BulletValuesArray;
            Writer<global::BulletValues>.write = _Write_BulletValues;
            Writer<global::LivingState>.write = _Write_LivingState;
            Writer<global::CommandState>.write = _Write_CommandState;
            Writer<global::FlashState>.write = _Write_FlashState;
            Writer<global::NPCType>.write = _Write_NPCType;
            Writer<global::GroundState>.write = _Write_GroundState;
            Writer<global::EggAnimalType>.write = _Write_EggAnimalType;
            Writer<global::EggAnimalState>.write = _Write_EggAnimalState;
            Writer<global::RaftType>.write = _Write_RaftType;
            Writer<global::PingPopupType>.write = _Write_PingPopupType;
            Writer<global::PlayerAniState>.write = _Write_PlayerAniState;
            Writer<global::ActiveAbilityState>.write = _Write_ActiveAbilityState;
            Writer<global::PlayerHealType>.write = _Write_PlayerHealType;
            Writer<global::ShopItemType>.write = _Write_ShopItemType;
            Writer<global::WeaponType>.write = _Write_WeaponType;
            Writer<global::MercenaryState>.write = _Write_MercenaryState;
            // SailorSpawnValues relies on the enum writers it calls directly, not on these slots,
            // so its layout does not change if a slot is reassigned.
            Writer<global::SailorSpawnValues>.write = _Write_SailorSpawnValues;
            Writer<global::SailorType>.write = _Write_SailorType;
            Writer<global::BiomeType>.write = _Write_BiomeType;
            Writer<global::SailorState>.write = _Write_SailorState;
            Writer<global::ShopTableType>.write = _Write_ShopTableType;
            Writer<global::ShopEventType>.write = _Write_ShopEventType;
            Writer<global::ShopkeeperType>.write = _Write_ShopkeeperType;
            Writer<global::RaftValues>.write = _Write_RaftValues;
            Writer<global::RaftPhase>.write = _Write_RaftPhase;
            Writer<global::SpecialRaftBuildType>.write = _Write_SpecialRaftBuildType;
            Writer<global::EnemyType>.write = _Write_EnemyType;
            Writer<global::BiomeEventType>.write = _Write_BiomeEventType;
            Writer<global::CompassChoiceState>.write = _Write_CompassChoiceState;
            Writer<global::GameOverType>.write = _Write_GameOverType;
            Writer<global::TextLogMessageType>.write = _Write_TextLogMessageType;
            Writer<global::RunModType>.write = _Write_RunModType;
            Writer<global::CameraTargetType>.write = _Write_CameraTargetType;
            Writer<global::ChallengeType>.write = _Write_ChallengeType;
            Writer<global::EnemyName>.write = _Write_EnemyName;
            Writer<global::ExtraDestroyEffectType>.write = _Write_ExtraDestroyEffectType;
            Writer<global::SpawnValues>.write = _Write_SpawnValues;
            Writer<global::RoomPlayerProperties>.write = _Write_RoomPlayerProperties;
            // Writer<int[]> calls WriteArray, which in turn uses Writer<int>.write set at the top
            // of this method.
            Writer<global::System.Int32[]>.write = _Write_Int32Array;
            // The reader slots follow. Each must pair with the writer registered for the same T
            // above, so that what one side writes the other consumes byte for byte.
            Reader<byte>.read = (r) => r.ReadByte();
            Reader<byte?>.read = (r) => r.ReadByteNullable();
            Reader<sbyte>.read = (r) => r.ReadSByte();
            Reader<sbyte?>.read = (r) => r.ReadSByteNullable();
            Reader<char>.read = (r) => r.ReadChar();
            Reader<char?>.read = (r) => r.ReadCharNullable();
            Reader<bool>.read = (r) => r.ReadBool();
            Reader<bool?>.read = (r) => r.ReadBoolNullable();
            Reader<short>.read = (r) => r.ReadShort();
            Reader<short?>.read = (r) => r.ReadShortNullable();
            Reader<ushort>.read = (r) => r.ReadUShort();
            Reader<ushort?>.read = (r) => r.ReadUShortNullable();
            Reader<int>.read = (r) => r.ReadInt();
            Reader<int?>.read = (r) => r.ReadIntNullable();
            Reader<uint>.read = (r) => r.ReadUInt();
            Reader<uint?>.read = (r) => r.ReadUIntNullable();
            Reader<long>.read = (r) => r.ReadLong();
            Reader<long?>.read = (r) => r.ReadLongNullable();
            Reader<ulong>.read = (r) => r.ReadULong();
            Reader<ulong?>.read = (r) => r.ReadULongNullable();
            Reader<float>.read = (r) => r.ReadFloat();
            Reader<float?>.read = (r) => r.ReadFloatNullable();
            Reader<double>.read = (r) => r.ReadDouble();
            Reader<double?>.read = (r) => r.ReadDoubleNullable();
            Reader<decimal>.read = (r) => r.ReadDecimal();
            Reader<decimal?>.read = (r) => r.ReadDecimalNullable();
            Reader<string>.read = (r) => r.ReadString();
            // As on the writer side, byte[] and ArraySegment<byte> have independent slots.
            Reader<byte[]>.read = (r) => r.ReadBytesAndSize();
            Reader<ArraySegment<byte>>.read = (r) => r.ReadBytesAndSizeSegment();
            Reader<Vector2>.read = (r) => r.ReadVector2();
            Reader<Vector2?>.read = (r) => r.ReadVector2Nullable();
            Reader<Vector3>.read = (r) => r.ReadVector3();
            Reader<Vector3?>.read = (r) => r.ReadVector3Nullable();
            Reader<Vector4>.read = (r) => r.ReadVector4();
            Reader<Vector4?>.read = (r) => r.ReadVector4Nullable();
            Reader<Vector2Int>.read = (r) => r.ReadVector2Int();
            Reader<Vector2Int?>.read = (r) => r.ReadVector2IntNullable();
            Reader<Vector3Int>.read = (r) => r.ReadVector3Int();
            Reader<Vector3Int?>.read = (r) => r.ReadVector3IntNullable();
            Reader<Color>.read = (r) => r.ReadColor();
            Reader<Color?>.read = (r) => r.ReadColorNullable();
            Reader<Color32>.read = (r) => r.ReadColor32();
            Reader<Color32?>.read = (r) => r.ReadColor32Nullable();
            Reader<Quaternion>.read = (r) => r.ReadQuaternion();
            Reader<Quaternion?>.read = (r) => r.ReadQuaternionNullable();
            Reader<Rect>.read = (r) => r.ReadRect();
            Reader<Rect?>.read = (r) => r.ReadRectNullable();
            Reader<Plane>.read = (r) => r.ReadPlane();
            Reader<Plane?>.read = (r) => r.ReadPlaneNullable();
            Reader<Ray>.read = (r) => r.ReadRay();
            Reader<Ray?>.read = (r) => r.ReadRayNullable();
            Reader<Matrix4x4>.read = (r) => r.ReadMatrix4x4();
            Reader<Matrix4x4?>.read = (r) => r.ReadMatrix4x4Nullable();
            Reader<Guid>.read = (r) => r.ReadGuid();
            Reader<Guid?>.read = (r) => r.ReadGuidNullable();
            Reader<NetworkIdentity>.read = (r) => r.ReadNetworkIdentity();
            Reader<NetworkBehaviour>.read = (r) => r.ReadNetworkBehaviour();
            Reader<NetworkBehaviourSyncVar>.read = (r) => r.ReadNetworkBehaviourSyncVar();
            Reader<Transform>.read = (r) => r.ReadTransform();
            Reader<GameObject>.read = (r) => r.ReadGameObject();
            Reader<global::System.Uri>.read = (r) => r.ReadUri();
            Reader<Texture2D>.read = (r) => r.ReadTexture2D();
            Reader<Sprite>.read = (r) => r.ReadSprite();
            Reader<DateTime>.read = (r) => r.ReadDateTime();
            Reader<DateTime?>.read = (r) => r.ReadDateTimeNullable();
            // Message readers from here point at the _Read_Mirror_ methods, so each message's
            // field order is decided by those methods.
            Reader<global::Mirror.TimeSnapshotMessage>.read = _Read_Mirror_TimeSnapshotMessage;
            Reader<global::Mirror.ReadyMessage>.read = _Read_Mirror_ReadyMessage;
            Reader<global::Mirror.NotReadyMessage>.read = _Read_Mirror_NotReadyMessage;
            Reader<global::Mirror.AddPlayerMessage>.read = _Read_Mirror_AddPlayerMessage;
            Reader<global::Mirror.SceneMessage>.read = _Read_Mirror_SceneMessage;
            // The one-byte reader for SceneOperation, matching its one-byte writer.
            Reader<global::Mirror.SceneOperation>.read = _Read_Mirror_SceneOperation;
            Reader<global::Mirror.CommandMessage>.read = _Read_Mirror_CommandMessage;
            Reader<global::Mirror.RpcMessage>.read = _Read_Mirror_RpcMessage;
            Reader<global::Mirror.RpcBufferMessage>.read = _Read_Mirror_RpcBufferMessage;
            Reader<global::Mirror.SpawnMessage>.read = _Read_Mirror_SpawnMessage;
            Reader<global::Mirror.ChangeOwnerMessage>.read = _Read_Mirror_ChangeOwnerMessage;
            Reader<global::Mirror.ObjectSpawnStartedMessage>.read = _Read_Mirror_ObjectSpawnStartedMessage;
            Reader<global::Mirror.ObjectSpawnFinishedMessage>.read = _Read_Mirror_ObjectSpawnFinishedMessage;
            Reader<global::Mirror.ObjectDestroyMessage>.read = _Read_Mirror_ObjectDestroyMessage;
            Reader<global::Mirror.ObjectHideMessage>.read = _Read_Mirror_ObjectHideMessage;
            Reader<global::Mirror.EntityStateMessage>.read = _Read_Mirror_EntityStateMessage;
            Reader<global::Mirror.NetworkPingMessage>.read = _Read_Mirror_NetworkPingMessage;
            Reader<global::Mirror.NetworkPongMessage>.read = _Read_Mirror_NetworkPongMessage;
            // The game type readers start here, in the same order as the writer list.
            Reader<global::SpawnDropStyle>.read = _Read_SpawnDropStyle;
            Reader<global::SpawnDropObjectStyle>.read = _Read_SpawnDropObjectStyle;
            Reader<global::TrinketType>.read = _Read_TrinketType;
            // ChestValues reads its nested TrinketType array through the TrinketType slot two
            // lines below. That slot is set before any message can be received, because this
            // method runs before the first scene loads.
            Reader<global::ChestValues>.read = _Read_ChestValues;
            Reader<global::RarityType>.read = _Read_RarityType;
            Reader<global::TrinketType[]>.read = _Read_TrinketTypeArray;
            Reader<global::DamageNumberType>.read = _Read_DamageNumberType;
            Reader<global::SplitValues>.read = _Read_SplitValues;
            Reader<global::StatusEffectState>.read = _Read_StatusEffectState;
            Reader<global::BluejayState>.read = _Read_BluejayState;
            Reader<global::SeagullState>.read = _Read_SeagullState;
            Reader<global::CoolerState>.read = _Read_CoolerState;
            Reader<global::DolphinState>.read = _Read_DolphinState;
            Reader<global::FridgeState>.read = _Read_FridgeState;
            Reader<global::OtterShotType>.read = _Read_OtterShotType;
            Reader<global::OtterState>.read = _Read_OtterState;
            Reader<global::KrakenState>.read = _Read_KrakenState;
            Reader<global::SuperKrakenState>.read = _Read_SuperKrakenState;
            Reader<global::BossPhaseState>.read = _Read_BossPhaseState;
            Reader<global::SuperKrakenTentacleState>.read = _Read_SuperKrakenTentacleState;
            Reader<global::CrabState>.read = _Read_CrabState;
            Reader<global::EelState>.read = _Read_EelState;
            Reader<global::SodaBottleState>.read = _Read_SodaBottleState;
            Reader<global::SharkState>.read = _Read_SharkState;
            Reader<global::SodaSharkState>.read = _Read_SodaSharkState;
            Reader<global::GodOnionState>.read = _Read_GodOnionState;
            Reader<global::TBPigState>.read = _Read_TBPigState;
            // The package reader depends on the BulletValues slot set two lines below, which is in
            // place before any read occurs.
            Reader<global::BulletPackage>.read = _Read_BulletPackage;
            Reader<global::BulletValues[]>.read = _Read_BulletValuesArray;
            Reader<global::BulletValues>.read = _Read_BulletValues;
            Reader<global::LivingState>.read = _Read_LivingState;
            Reader<global::CommandState>.read = _Read_CommandState;
            Reader<global::FlashState>.read = _Read_FlashState;
            Reader<global::NPCType>.read = _Read_NPCType;
            Reader<global::GroundState>.read = _Read_GroundState;
            Reader<global::EggAnimalType>.read = _Read_EggAnimalType;
            Reader<global::EggAnimalState>.read = _Read_EggAnimalState;
            Reader<global::RaftType>.read = _Read_RaftType;
            Reader<global::PingPopupType>.read = _Read_PingPopupType;
            Reader<global::PlayerAniState>.read = _Read_PlayerAniState;
            Reader<global::ActiveAbilityState>.read = _Read_ActiveAbilityState;
            Reader<global::PlayerHealType>.read = _Read_PlayerHealType;
            Reader<global::ShopItemType>.read = _Read_ShopItemType;
            Reader<global::WeaponType>.read = _Read_WeaponType;
            Reader<global::MercenaryState>.read = _Read_MercenaryState;
            Reader<global::SailorSpawnValues>.read = _Read_SailorSpawnValues;
            Reader<global::SailorType>.read = _Read_SailorType;
            Reader<global::BiomeType>.read = _Read_BiomeType;
            Reader<global::SailorState>.read = _Read_SailorState;
            Reader<global::ShopTableType>.read = _Read_ShopTableType;
            Reader<global::ShopEventType>.read = _Read_ShopEventType;
            Reader<global::ShopkeeperType>.read = _Read_ShopkeeperType;
            // RaftValues reads its RaftType and RaftPhase directly, not through these slots.
            Reader<global::RaftValues>.read = _Read_RaftValues;
            Reader<global::RaftPhase>.read = _Read_RaftPhase;
            Reader<global::SpecialRaftBuildType>.read = _Read_SpecialRaftBuildType;
            Reader<global::EnemyType>.read = _Read_EnemyType;
            Reader<global::BiomeEventType>.read = _Read_BiomeEventType;
            Reader<global::CompassChoiceState>.read = _Read_CompassChoiceState;
            Reader<global::GameOverType>.read = _Read_GameOverType;
            Reader<global::TextLogMessageType>.read = _Read_TextLogMessageType;
            Reader<global::RunModType>.read = _Read_RunModType;
            Reader<global::CameraTargetType>.read = _Read_CameraTargetType;
            Reader<global::ChallengeType>.read = _Read_ChallengeType;
            Reader<global::EnemyName>.read = _Read_EnemyName;
            Reader<global::ExtraDestroyEffectType>.read = _Read_ExtraDestroyEffectType;
            Reader<global::SpawnValues>.read = _Read_SpawnValues;
            // RoomPlayerProperties reads its emote array through _Read_Int32Array, which needs the
            // int slot set near the top of the reader list.
            Reader<global::RoomPlayerProperties>.read = _Read_RoomPlayerProperties;
            // Completes the reader list with int arrays. ReadArray<int> uses Reader<int>.read for
            // each element.
            Reader<global::System.Int32[]>.read = _Read_Int32Array;
        }
    }
}
