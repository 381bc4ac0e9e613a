/*
 * Describes one node of an entity tree. It holds identity strings, its type, the owning server,
 * parent and child links, online and audio-occupancy state, and location text. A node exposes
 * encoder and server-record helpers. It raises events when its data, status or frame tags change.
 * OnEntityUpdateEvent and OnFrameTagChangeEvent let outside code trigger two of those events.
 */
using System.Collections.Generic;
using System;

namespace BELLETO.Model.ISDK
{
    public interface MIEntity
    {
        string HandleString { get; set; }
        string Name { get; set; }
        string ObjName { get; set; }
        string NamePath { get; set; }
        EntityTypes EntityType { get; set; }
        MIServer HostServer { get; set; }
        MIEntity SubFlowEntity { get; set; }
        MIEntity ParentEntity { get; set; }
        /// <summary>
        /// There is no setter, so children change through the returned list and the list itself is
        /// never replaced.
        /// </summary>
        List<MIEntity> ChildEntitys { get; }
        MIEncoderControl EncoderCtrl { get; }
        MIServerRecordAssist ServerRecordA { get; }
        string Remark { get; set; }
        bool IsOnLine { get; set; }
        bool IsPTZ { get; set; }
        string PinYin { get; set; }
        string PinYinFirst { get; set; }
        string Host { get; set; }
        int AudioIn { get; set; }
        int AudioOut { get; set; }
        bool IsAudioInAccupied { get; set; }
        bool IsAudioOutAccupied { get; set; }
        string IPAddress { get; set; }
        string Place { get; set; }
        bool IsPVGIHost { get; set; }
        string NationalStandardInfo { get; set; }
        int OnLineCount { get; }
        bool IsUpdate { get; set; }
        bool IsDelete { get; set; }
        string Addr { get; set; }

        void GetSetState();

        /// <summary>
        /// Returns camera status as string keys mapped to integer values.
        /// </summary>
        Dictionary<string, int> GetSetCameraStatus();

        event InfoUpdateHandler EntityUpdateEvent;
        void OnEntityUpdateEvent(object sender);

        event System.EventHandler StatusNotifyEvent;
        event System.EventHandler FrameTagChangeEvent;
        void OnFrameTagChangeEvent();
    }
}
