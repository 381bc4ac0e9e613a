/*
 * Manages favorites as two linked trees, one of MIFavoritesData nodes and one of MIEntity nodes.
 * Most edits therefore take both the entity parent and its data node. InitRoot and InitEntityRoot
 * set up the roots from a server. After that, groups and encoders can be added, renamed, deleted
 * or moved. Most edits come in a plain form and a NotRefresh form. Update is an Action event with
 * no arguments.
 */
using System;
using System.Collections.Generic;


namespace BELLETO.Model.ISDK
{
    public interface MIFavorites
    {
        MIFavoritesData RootFavorites { get; set; }
        MIEntity RootEntity { get; set; }
        void InitRoot(MIServer server);
        void InitEntityRoot(MIServer server);
        MIFavoritesData AddGroup(string name, MIEntity parent, MIFavoritesData parentData);
        /// <summary>
        /// Each NotRefresh variant has the same signature as its plain counterpart, so the two can
        /// be swapped one for one.
        /// </summary>
        MIFavoritesData AddGroupNotRefresh(string name, MIEntity parent, MIFavoritesData parentData);
        MIFavoritesData ModifyGroup(string newName, MIEntity parent, MIFavoritesData parentData);
        MIFavoritesData ModifyGroupNotRefresh(string newName, MIEntity parent, MIFavoritesData parentData);
        /// <summary>
        /// A delete takes both the parent and the child, each in its entity form and its data form.
        /// </summary>
        void DeleteGroup(MIEntity parent, MIEntity child, MIFavoritesData parentData, MIFavoritesData childData);
        void DeleteGroupNotRefresh(MIEntity parent, MIEntity child, MIFavoritesData parentData, MIFavoritesData childData);
        MIFavoritesData AddEncoder(MIEntity item, MIEntity parent, MIFavoritesData parentData);
        MIFavoritesData AddEncoderNotRefresh(MIEntity item, MIEntity parent, MIFavoritesData parentData);
        void ModifyEncoder(MIEntity item, string newName, MIEntity parent, MIFavoritesData parentData);
        void DeleteEncoder(MIEntity item, MIEntity parent, MIFavoritesData parentData);
        void DeleteEncoderNotRefresh(MIEntity item, MIEntity parent, MIFavoritesData parentData);
        /// <summary>
        /// Unlike the other edits, this one names the new parent by a handle string instead of an
        /// entity or a data node.
        /// </summary>
        void MoveEncoder(MIEntity item, string newParentHandleString);
        MIFavoritesData FindFavoritesData(MIEntity item);

        event Action Update;
    }

    /// <summary>
    /// One favorites node, flagged as a group or not by IsGroup. It links to other data nodes
    /// through Parent and Child, and to the entity tree through Entity, ParentEntity and
    /// ChildEntity.
    /// </summary>
    public interface MIFavoritesData
    {
        string GroupName { get; set; }
        string HandleString { get; set; }
        string Title { get; set; }
        string IPAddress { get; set; }
        string Place { get; set; }
        string AddHostIp { get; set; }
        bool IsPTZ { get; set; }
        bool IsGroup { get; set; }
        bool IsHasGroupChild { get; set; }
        MIFavoritesData Parent { get; set; }
        List<MIFavoritesData> Child { get; set; }
        MIEntity Entity { get; set; }
        MIEntity ParentEntity { get; set; }
        List<MIEntity> ChildEntity { get; set; }
    }
}
