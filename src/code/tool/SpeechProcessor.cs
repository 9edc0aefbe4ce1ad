/*
 * Runs text-to-speech jobs one at a time on a single worker thread behind a lazily created shared
 * instance. The first read of Instance creates the queue and starts the thread; EnqueueSpeech adds
 * a SpeechTask under the queue's lock and returns its hash code, which GetStatus later uses to ask
 * whether that task is still waiting. The worker wakes once a second and runs every queued task
 * while holding the same lock, so enqueue and status calls wait until a drain finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using log4net;

namespace TorneBex.DJTool.code.tool
{
    public class SpeechProcessor
    {
        /// <summary>
        /// Clearing this stops the worker loop at its next check, after the current sleep and drain
        /// complete.
        /// </summary>
        public bool IsRunning { get; set; }
        public Queue<SpeechTask> SpeechQueue { get; set; }
        /// <summary>
        /// 日志
        /// </summary>
        private static ILog log = LogManager.GetLogger("Daily.Logging");

        private static SpeechProcessor instance;

        public static SpeechProcessor Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SpeechProcessor();
                    // The queue must exist before Start, because the worker thread locks on it.
                    instance.SpeechQueue = new Queue<SpeechTask>();
                    instance.Start();
                }
                return instance;
            }
        }

        private void Start()
        {
            IsRunning = true;
            Thread newThread = new Thread(t =>
            {
                while (IsRunning)
                {
                    System.Threading.Thread.Sleep(1000);

                    lock (SpeechQueue)
                    {
                        while (SpeechQueue.Count > 0)
                        {
                            SpeechTask task = SpeechQueue.Dequeue();
                            // A task that fails is logged, and the queue goes on with the next one.
                            try
                            {
                                task.Run();
                            }
                            catch (Exception e)
                            {
                                log.Error("-------------------------------语音转换-------------------------------");
                                log.Error("方法名：SpeechProcessor.Start，时间：" + DateTime.Now.ToString());
                                log.Error(e.Message);
                            }
                        }
                    }
                }
            });

            newThread.Start();
        }

        public int EnqueueSpeech(string text, NeoSpeechVoiceType voiceName, string filename)
        {
            return EnqueueSpeech(text, voiceName, 0, filename);
        }
        /// <summary>
        /// 调用录音队列
        /// </summary>
        /// <param name="text">文字</param>
        /// <param name="VoiceType">录制语音</param>
        /// <param name="filename">文件名</param>
        /// <returns>流名</returns>
        public int EnqueueSpeech(string text, NeoSpeechVoiceType VoiceType, int speechRate, string filename)
        {
            SpeechTask task;
            lock (SpeechQueue)
            {
                task = new SpeechTask
                {
                    Text = text,
                    VoiceType = VoiceType,
                    Rate = speechRate,
                    FileName = filename,
                };
                SpeechQueue.Enqueue(task);
            }

            // The returned number is the task's hash code, the same value GetStatus compares
            // against.
            return task.GetHashCode();
        }

        public SpeechStatus GetStatus(int hashCode)
        {
            lock (SpeechQueue)
            {
                // Only tasks still in the queue are found; a code that matches none of them,
                // including one never issued, yields Done.
                foreach (SpeechTask t in SpeechQueue)
                {
                    if (t.GetHashCode() == hashCode)
                        return SpeechStatus.Speaking;
                }
            }
            return SpeechStatus.Done;
        }
    }
}
