/*
 * A fair lock that admits callers strictly in ticket order, with a separate priority queue that
 * goes ahead of ordinary callers. Enter draws a ticket, takes the monitor and waits on it until
 * its ticket is next; the winner returns still holding the monitor, and Exit advances the matching
 * counter, wakes all waiters and releases the monitor. Ticket counters are changed only inside
 * _ticketLock.Execute calls. Tickets wrap modulo _maxTicket, so at most _maxTicket callers of one
 * kind can hold distinct tickets at the same time.
 */
using Taldarix.Common.Instrumentation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Taldarix.Common
{
    public sealed class QueuedLock
    {
        #region Private Data

        private readonly int _maxTicket;
        private object _monitorLock;
        private MonitoredLock _ticketLock;

        /// <summary>
        /// The last ticket issued starts at -1 so the first ticket is 0, which matches the initial
        /// ticket to ride; with 20 tickets, ticket 19 is followed by (19 + 1) % 20 = 0.
        /// </summary>
        private volatile int _ticketsCount = -1;
        private volatile int _ticketToRide = 0;

        private volatile int _priorityTicketsCount = -1;
        private volatile int _priorityTicketToRide = 0;

        /// <summary>
        /// Counts priority tickets drawn but not yet admitted; while it is above zero, ordinary
        /// callers cannot proceed even when their ticket is next.
        /// </summary>
        private volatile int _pendingPriorityTicketsCount = 0;

        #endregion

        public QueuedLock(int maxTicket = 20)
        {
            _maxTicket = maxTicket;
            _monitorLock = new object();
            _ticketLock = new MonitoredLock();
        }

        /// <summary>
        /// Obtains a placeholder in the queue of the _queuedLock. The caller is suspended until they reach 
        /// the head of the queue at which time they are free (and expected) to proceed with their task. 
        /// </summary>
        public void Enter(bool isPriority)
        {
            var myTicket = GetNextTicket(isPriority);

            // The monitor stays held from here until Exit, so Enter and Exit must run on the same
            // thread; Monitor.Wait releases it while waiting and retakes it before the ticket is
            // checked again.
            Monitor.Enter(_monitorLock);
            while (true)
            {
                if (IsTicketToRide(myTicket, isPriority))
                {
                    return;
                }
                Monitor.Wait(_monitorLock);
            }
        }

        /// <summary>
        /// Release this "client" from the queue. Permits the next "client" in the queue to proceed.
        /// </summary>
        public void Exit(bool isPriority)
        {
            IncrementTicketToRide(isPriority);
            // Every waiter is woken because only the holder of the next ticket may proceed; the
            // rest check again and go back to waiting.
            Monitor.PulseAll(_monitorLock);
            Monitor.Exit(_monitorLock);
        }

        /// <summary>
        /// Determines whether the current caller's placeholder (in the Queue) has reached the head of the queue.
        /// </summary>
        /// <param name="myTicket">The caller's ticket.</param>
        private bool IsTicketToRide(int myTicket, bool isPriority)
        {
            return _ticketLock.Execute("QueuedLock.IsTicketToRide", () =>
            {
                bool result = false;
                // A priority caller is counted as admitted only when it is at the head of the
                // priority queue, and that decrement is what lets ordinary callers compete again.
                if (AnyPendingPriorityTickets())
                {
                    if (isPriority && myTicket == _priorityTicketToRide)
                    {
                        _pendingPriorityTicketsCount--;
                        result = true;
                    }
                }
                else
                {
                    // A priority caller always has its own pending ticket counted, so reaching
                    // this branch with isPriority set is treated as a broken state.
                    if (isPriority)
                        throw new Exception("Invalid state: isPriority is true but there are no pending priority tickets");

                    result = myTicket == _ticketToRide;
                }

                return result;
            });
        }

        /// <summary>
        /// Obtain a placeholder in the queue.
        /// </summary>
        private int GetNextTicket(bool isPriority)
        {
            return _ticketLock.Execute("QueuedLock.GetNextTicket", () =>
            {
                int result;
                if (isPriority)
                {
                    // The ticket and the pending count are updated together inside one Execute
                    // call, so a waiter never sees one changed without the other.
                    result = _priorityTicketsCount = (_priorityTicketsCount + 1) % _maxTicket;
                    _pendingPriorityTicketsCount++;
                }
                else
                {
                    result = _ticketsCount = (_ticketsCount + 1) % _maxTicket;
                }
                return result;
            });
        }

        /// <summary>
        /// Advance the queue.
        /// </summary>
        private void IncrementTicketToRide(bool isPriority)
        {
            _ticketLock.Execute("QueuedLock.IncrementTicketToRide", () =>
            {
                if (isPriority)
                {
                    _priorityTicketToRide = (_priorityTicketToRide + 1) % _maxTicket;
                }
                else
                {
                    _ticketToRide = (_ticketToRide + 1) % _maxTicket;
                }
            });
        }

        private bool AnyPendingPriorityTickets()
        {
            return _pendingPriorityTicketsCount > 0;
        }
    }
}
