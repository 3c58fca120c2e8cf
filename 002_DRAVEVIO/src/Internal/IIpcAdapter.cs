/*
 * Message-queue interface: queues are created by name with a queue size and a message size, and
 * looked up by name or id. Messages are sent to a destination queue id, or received from one,
 * together with command, type and user fields.
 */
using System;

namespace Internal
{
    public interface IIpcAdapter : IDisposable
    {
        int GetMaxPackageSize();

        int GetMaxMessageSize();

        string GetQueueName(short id);

        short GetQueueId(string name);

        short CreateQueue(string name, short queueSize, short messageSize);

        void DeleteQueue(short id);

        void Receive(int timeout, short id, out byte[] buffer, out int size, out short senderId, out short cmd, out short msgType, out short userDef, out int userData);

        void Send(short id, short destinationId, byte[] buffer, short command, short type, short userDef, int userData);

        void Send(short id, short destinationId, byte[] buffer, int length, short command, short type, short userDef, int userData);
    }
}
