// Stand-in for Unity's Netcode for GameObjects package (Unity.Netcode, and NetworkTransform from
// Unity.Netcode.Components), with every client in the one process that hosts the game: LocalClientId
// is the client whose input is being typed, and an Rpc sent to the server runs its body at once,
// since the server is here. Nothing goes over a network.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        public static NetworkManager Singleton { get; private set; }

        public bool IsServer { get; private set; }
        /// <summary>The client whose input is being typed; the host sets it.</summary>
        public ulong LocalClientId { get; set; }
        public event Action<ulong> OnClientDisconnectCallback;

        internal readonly List<NetworkObject> Spawned = new List<NetworkObject>();

        private void Awake() => Singleton = this;

        /// <summary>Makes this process the server and client 0; the objects placed in the scene spawn.</summary>
        public bool StartHost()
        {
            IsServer = true;
            LocalClientId = ServerClientId;
            foreach (var no in FindObjectsByType<NetworkObject>(FindObjectsSortMode.None))
                if (!no.IsSpawned) no.Spawn();
            return true;
        }

        public void DisconnectClient(ulong clientId)
        {
            OnClientDisconnectCallback?.Invoke(clientId);
            foreach (var no in Spawned.Where(o => o.OwnerClientId == clientId).ToList()) no.Despawn();
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId { get; private set; }
        public bool IsSpawned { get; private set; }

        public void Spawn() => SpawnFor(NetworkManager.ServerClientId);
        public void SpawnAsPlayerObject(ulong clientId) => SpawnFor(clientId);

        private void SpawnFor(ulong owner)
        {
            OwnerClientId = owner;
            IsSpawned = true;
            NetworkManager.Singleton.Spawned.Add(this);
            var behaviours = GetComponentsInChildren<NetworkBehaviour>();
            foreach (var b in behaviours) { b.NetworkObject = this; b.IsSpawned = true; }
            foreach (var b in behaviours) b.OnNetworkSpawn();
        }

        public void Despawn()
        {
            NetworkManager.Singleton.Spawned.Remove(this);
            foreach (var b in GetComponentsInChildren<NetworkBehaviour>()) { b.OnNetworkDespawn(); b.IsSpawned = false; }
            IsSpawned = false;
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject { get; internal set; }
        public bool IsSpawned { get; internal set; }
        public bool IsServer => NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer;
        public bool IsOwner => NetworkManager.Singleton != null && OwnerClientId == NetworkManager.Singleton.LocalClientId;
        public ulong OwnerClientId => NetworkObject != null ? NetworkObject.OwnerClientId : NetworkManager.ServerClientId;

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
    }

    public enum NetworkVariableReadPermission { Everyone }
    public enum NetworkVariableWritePermission { Server }

    public class NetworkVariable<T>
    {
        public NetworkVariable(T value = default,
                               NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
                               NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            Value = value;
        }

        public T Value { get; set; }
    }

    public enum SendTo { Server }

    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public bool RequireOwnership;
        public RpcAttribute(SendTo target) { }
    }

    public struct RpcReceiveParams
    {
        private ulong? _sender;

        /// <summary>The client that made the call: the local client, unless a sender is named.</summary>
        public ulong SenderClientId
        {
            get => _sender ?? NetworkManager.Singleton.LocalClientId;
            set => _sender = value;
        }
    }

    public struct RpcParams
    {
        public RpcReceiveParams Receive;
    }
}

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour
    {
        protected virtual bool OnIsServerAuthoritative() => true;

        /// <summary>Sets the pose at once. Only the authority may: the server where it is the
        /// authority, else the owner; the caller is the local client.</summary>
        public void Teleport(Vector3 newPosition, Quaternion newRotation, Vector3 newScale)
        {
            var nm = NetworkManager.Singleton;
            bool authority = OnIsServerAuthoritative()
                ? nm.IsServer && nm.LocalClientId == NetworkManager.ServerClientId
                : IsOwner;
            if (!authority)
                throw new InvalidOperationException($"client {nm.LocalClientId} has no authority to teleport {name}");
            transform.SetPositionAndRotation(newPosition, newRotation);
            transform.localScale = newScale;
        }
    }
}
