/*
 * Uploads one file on a Runnable thread. A ChannelFileReader reads the file in pieces of
 * file_piece_size and a SliceWorker slices them. The thread then polls the worker's event handler
 * every 50 ms until it reports everything sent. Any exception is logged with the file path and
 * task id instead of being thrown.
 */
using System;
using com.milefen.msp.cpdb.lfasr.model;
using com.milefen.msp.cpdb.lfasr.@file;

namespace com.milefen.msp.cpdb.lfasr.worker
{
    public class UploadThread : java.lang.Object, java.lang.Runnable
    {
        private static readonly org.apache.log4j.Logger LOGGER = org.apache.log4j.Logger.getLogger(ikvm.@internal.ClassLiteral<UploadThread>.Value);

        /// <summary>
        /// Supplies the file to read and the task id used in every log message.
        /// </summary>
        private UploadParams @params;
        private int file_piece_size;

        public UploadThread(UploadParams @params, int file_piece_size)
        {
            this.@params = @params;
            this.file_piece_size = file_piece_size;
        }

        public virtual void run()
        {
            try
            {
                ChannelFileReader channelFileReader = new ChannelFileReader(@params.getFile(), file_piece_size);

                // The worker gets the same piece size as the reader and a new empty map.
                SliceWorker worker = new SliceWorker(@params, file_piece_size, false, new java.util.HashMap());
                try
                {
                    worker.sliceFile(channelFileReader);
                }
                finally
                {
                    // The reader is closed once slicing returns or throws.
                    channelFileReader.close();
                }

                // Checked once before the loop, so a send that finished during slicing skips the
                // first 50 ms wait.
                bool sendAll = worker.getEventHandler().isSendAll();
                while (true)
                {
                    if (sendAll)
                    {
                        LOGGER.info(String.Format("upload file send success, file:{0}, task_id:{1}", @params.getFile().getAbsolutePath(), @params.getTaskId()));
                        // File end is set only after all pieces are sent. Await then blocks on the
                        // handler before it is shut down.
                        worker.setFileEnd();
                        worker.getEventHandler().@await();
                        worker.getEventHandler().shutdownNow();
                        break;
                    }

                    try
                    {
                        java.lang.Thread.sleep(50L);
                    }
                    catch (java.lang.InterruptedException)
                    {
                        // An interrupt cancels the upload: the workers are stopped and polling ends.
                        worker.getEventHandler().shutdownNow();
                        break;
                    }

                    sendAll = worker.getEventHandler().isSendAll();
                }
            }
            catch (Exception e)
            {
                // Failures are only logged, so run returns normally and the caller never sees the
                // exception.
                LOGGER.error(String.Format("upload file send error, file:{0}, task_id:{1}", @params.getFile().getAbsolutePath(), @params.getTaskId()), e);
            }
        }
    }
}
