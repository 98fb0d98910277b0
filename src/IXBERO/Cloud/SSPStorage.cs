/*
 * Keeps a key-value dictionary in step with a server-side message whose type is the storage key.
 * TrySendToServer wraps a coroutine that looks up that message in the inbox and then takes one of
 * two paths: it creates the message from Contents when none exists, or it updates the first match.
 * On a concurrency conflict it pulls the server's data into Contents before reporting the error,
 * so a later call sends the merged state.
 */
using IXBERO.Common;
using System.Collections.Generic;
using System.Collections;

namespace IXBERO.Cloud
{
  public class SSPStorage
  {
    private IMessageController _messageController;
    private IPlayernameController _playernames;
    private Dictionary<string,object> _storage;
    /// <summary>
    /// Also serves as the message type, which is how Inbox finds the stored message.
    /// </summary>
    private string _storageKey;

    public SSPStorage(
      string storageKey,
      Dictionary<string,object> storage,
      IMessageController messageController,
      IPlayernameController playernameController
    )
    {
      this._storageKey = storageKey;
      this._messageController = messageController;
      this._playernames = playernameController;
      this._storage = storage;
    }

    /// <summary>
    /// Returns the very dictionary passed to the constructor, so edits made here and by the caller
    /// are shared.
    /// </summary>
    public Dictionary<string,object> Contents
    {
      get
      {
        return this._storage;
      }

      // Method used to copy the contents from any dictionary
      private set
      {
        // Copies into the existing instance instead of replacing the field, which keeps that
        // shared reference valid.
        var contents = this.Contents;
        contents.Clear();
        foreach (var kvp in value)
        {
          contents.Add(kvp.Key, kvp.Value);
        }
      }
    }
    
    
    public CloudRequest<MessageErrors?> TrySendToServer()
    {
      return new CloudRequest<MessageErrors?>(this.CoTrySendToServer());
    }
    
    private IEnumerator CoTrySendToServer()
    {
      // There is one stored message per player and storage key:
      // take the first message that matches the storage key,
      // update it with the .Contents and send.
      var messageRequest = this._messageController.Inbox(this._storageKey);
      yield return messageRequest;
      if (messageRequest.Error != null)
      {
        yield return YieldFactory.Error(messageRequest.Error);
      }
      else if (messageRequest.Result.Count == 0)
      {
        // send straight away
        var sendStorageRequest = this._messageController.SendMessage(
          new Message(this._playernames.PlayerUuid, this._storageKey, this.Contents)
        );
        yield return sendStorageRequest;
        if (sendStorageRequest.Error != null)
          yield return YieldFactory.Error(sendStorageRequest.Error);
      }
      else
      {
        // Only the first match is updated; any other messages with the same key are left as they
        // are.
        var firstMessage = messageRequest.Result[0];
        var sendStorageRequest = this._messageController.UpdateMessage(
          firstMessage, 
          this.Contents
        );
        yield return sendStorageRequest;
        if (sendStorageRequest.Error.HasValue)
        {
          if (sendStorageRequest.Error.Value == MessageErrors.ConcurrencyError)
          {
            // make sure any changes server side are kept
            var getMessageRequest = this._messageController.GetMessage(firstMessage);
            yield return getMessageRequest;
            if (getMessageRequest.Error.HasValue)
              yield return YieldFactory.Error(getMessageRequest.Error);
            
            // Replace the local values with the server's
            this.Contents.Clear();
            // Clearing first drops local keys the server lacks, so Contents ends up an exact copy
            // of the server data.
            foreach(var kvp in getMessageRequest.Result.Data)
            {
              this.Contents.Add(kvp.Key, kvp.Value);
            }
            // Still reported as a failure after syncing, so the caller knows to send again.
            yield return YieldFactory.Error(MessageErrors.ConcurrencyError);
          }
          else
          {
            yield return YieldFactory.Error(sendStorageRequest.Error);
          }
        }
      }
    }
  }
}
