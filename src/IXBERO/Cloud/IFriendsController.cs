/*
 * Declares the friends API: friends, incoming invites, invited and blocked player names, and
 * friends marked as known. It also declares calls to invite, accept, block, unblock and remove
 * invites, each returning a CloudRequest whose result is a nullable FriendErrors. The two events
 * deliver new friends or new invites as lists. StartUpdateLoop takes a function that produces the
 * info to share, while UpdateInfo takes the dictionary itself.
 */
using System;
using System.Collections.Generic;

namespace IXBERO.Cloud
{
    public interface IFriendsController
    {
        event Action<IList<IFriend>> NewFriendEvent;
        event Action<IList<IFriend>> NewInviteEvent;

        IEnumerable<IFriend> Friends { get; }
        IEnumerable<IFriend> Invites { get; }
        IEnumerable<string> Invited { get; }
        IEnumerable<string> BlockedPlayernames { get; }
        IEnumerable<string> KnownFriends { get; }

        void StartUpdateLoop(Func<IDictionary<string, object>> getInfo);
        CloudRequest<FriendErrors?> UpdateInfo(IDictionary<string, object> info);
        CloudRequest<FriendErrors?> RefreshLists();
        CloudRequest<FriendErrors?> Invite(string friendName);
        CloudRequest<FriendErrors?> Accept(IFriend friend);
        CloudRequest<FriendErrors?> Block(IFriend friend);
        CloudRequest<FriendErrors?> Unblock(string friendName);
        CloudRequest<FriendErrors?> RemoveInvite(IFriend friend);
        CloudRequest<FriendErrors?> RemoveAllInvites();
        void MarkFriendKnown(string friendName);
        void UnmarkFriendKnown(string friendName);
    }
}
