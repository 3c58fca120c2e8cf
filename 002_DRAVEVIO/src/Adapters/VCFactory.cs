/*
 * Starts and stops virtual controllers through RobVcFactory, blocking on each call. The start mode
 * and log options arrive as integers and are cast to the RobApi enums. The started system's id
 * comes back as a Guid, and failures are rethrown through ExceptionManager.Create.
 */
using System;
using RS = RobotStudio.Services.RobApi;

/// All interfaces under Adapters are unsupported and may be altered in future releases of RobotStudio.
namespace Adapters
{
    // Access for UAS
    public class VCFactory
    {
        public VCFactory() { }

        public void Dispose()
        {

        }

        public Guid Start(string path, int startMode, int logOptions = 0)
        {
            try
            {
                // StartVC runs on a thread-pool task, and Result blocks until it finishes. Default
                // start options are used, and the SystemId is passed to the Guid constructor.
                return new Guid(System.Threading.Tasks.Task.Run(() => RS.RobVcFactory.StartVC(path, (RS.VCStartType)startMode, default(RS.VcStartOptions), (RS.VcLogOptions)logOptions)).Result.SystemId);
            }
            catch (Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public void Stop(Guid systemId)
        {
            try
            {
                RS.RobVcFactory.StopVC(systemId).Wait();
            }
            catch(Exception e)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(e);
            }
        }

        public void ReleaseOwnership(Guid systemId)
        {

        }

        public void RequestOwnership(Guid systemId)
        {
           
        }
    }
}
