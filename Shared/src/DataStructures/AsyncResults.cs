/*
 * Collects the outcome of several concurrent workers. Each worker reports through
 * handleResultSuccess, handleResultFailed or handleResultMessage, which record the message, bump a
 * counter and then call resultsCallback, while a waiting thread calls join to poll the counters.
 * Every counter and the message list are guarded by a lock on the instance, and the list readers
 * hand back copies.
 */
using System;
using System.Collections;

namespace Shared.DataStructures
{
    /// <summary>
    /// Summary description for AsyncResults.
    /// </summary>

    public delegate void CallbackDelegate( AsyncResults yourResults);
    public class AsyncResults
    {
        public ExceptionCollection exceptions;

        public AsyncResults()
        {
            exceptions  = new ExceptionCollection();
            succeeded_  = 0;
            failed_     = 0;
            results_    = new ArrayList();
        }

        private int succeeded_;
        private int failed_;

        public void IncrementSucceeded()
        {
            lock( this)
            {
                succeeded_ ++;
            }
        }
        public void IncrementFailed()
        {
            lock( this)
            {
                failed_ ++;
            }
        }

        public int succeeded
        {
            get
            {
                lock( this)
                {
                    return succeeded_;
                }
            }
        }

        public int failed
        {
            get
            {
                lock( this)
                {
                    return failed_;
                }
            }
        }

        private ArrayList results_;

        public void StoreResults( string result)
        {
            lock( this)
            {
                results_.Add( result);
            }
        }

        public string[] results
        {
            get
            {
                lock( this)
                {
                    return (string[])results_.ToArray( typeof( string));
                }
            }
        }

        /// <summary>
        /// Polls every 100 ms until succeeded plus failed reaches threadCount or maxWait has
        /// passed, and returns without saying which; plain messages do not count. With a
        /// threadCount of 3, a maxWait of 2 s and two finished workers, it returns after about 2 s.
        /// </summary>
        public void join( int threadCount, TimeSpan maxWait)
        {
            DateTime start = DateTime.Now;

            while ( failed + succeeded < threadCount && ( DateTime.Now - start) < maxWait )
            {
                System.Threading.Thread.Sleep( 100);
            }
        }

        public CallbackDelegate resultsCallback;

        /// <summary>
        /// resultsCallback is invoked outside the lock and without a null check, so it must be set
        /// before any worker reports, and it runs on the reporting worker's thread.
        /// </summary>
        public void handleResultSuccess( string resultMessage, AsyncResults resultsObject)
        {
            StoreResults( resultMessage);
            IncrementSucceeded();

            resultsCallback( resultsObject);
        }

        public void handleResultFailed( string resultMessage, AsyncResults resultsObject)
        {
            StoreResults( resultMessage);
            IncrementFailed();

            resultsCallback( resultsObject);
        }

        public void handleResultMessage( string resultMessage, AsyncResults resultsObject)
        {
            StoreResults( resultMessage);

            resultsCallback( resultsObject);
        }
    }

    public class ExceptionCollection
    {
        private ArrayList items_;

        public ExceptionCollection()
        {
            items_  = new ArrayList();
        }

        /// <summary>
        /// Returns a copy taken under the lock, so the caller can walk it while other threads keep
        /// adding.
        /// </summary>
        public ArrayList items
        {
            get
            {
                lock( this)
                {
                    return new ArrayList( items_);
                }
            }
        }

        public void add( Exception ex)
        {
            lock( this)
            {
                items_.Add( ex);
            }
        }
    }
}
