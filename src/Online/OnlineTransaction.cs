/*
 * Runs queued transactions strictly one at a time. Add_Transaction issues at once when idle, and
 * otherwise queues at the front or back. Update, called from OnlineManager each frame, waits for
 * the current transaction to conclude, then reissues it if a retry is pending, or finishes it,
 * raises the events and loads the next one. Init must run before anything is added, since it
 * creates the queue.
 */
using System;
using System.Collections.Generic;

namespace Online
{
	public class TransactionCompletedEventArgs : EventArgs
	{
		public Transaction transaction;
		public TransactionCompletedEventArgs(Transaction trans)
		{
			transaction = trans;
		}
	}

	public class OnlineActivityManager
	{
		public event EventHandler all_transactions_complete_handler;
		public event EventHandler<TransactionCompletedEventArgs> transaction_complete_handler;

		Transaction current_transaction = null;
		List<Transaction> transaction_queue;

		public OnlineActivityManager()
		{
		}

		public void Init()
		{
			transaction_queue = new List<Transaction>();
		}

		public void Update()
		{
			//Update the current transaction state, and fire handlers
			if (current_transaction != null)
			{
				if (current_transaction.concluded)
				{
					if (current_transaction.needRetry == false)
					{
						current_transaction.HandleConcluded();
						current_transaction.HandleComplete();
						if(transaction_complete_handler != null) transaction_complete_handler(this, new TransactionCompletedEventArgs(current_transaction));
						
						current_transaction = null;
						if (transaction_queue.Count > 0)
						{
							Transaction next = transaction_queue[0];
							transaction_queue.RemoveAt(0);
						
							Load(next);
						}
						else
						{
							if(all_transactions_complete_handler != null) all_transactions_complete_handler(this, null);
						}
					}
					else
					{
						// The same object is reissued and stays current, so queued work waits
						// behind it.
						current_transaction.retry(1.0f);
					}
				}
			}
		}

		public void Add_Transaction(Transaction trans, bool push_in)
		{
			// Starting only when both are empty keeps a new item from overtaking queued ones.
			if (current_transaction == null && transaction_queue.Count == 0)
			{
				Load(trans);
			}
			else
			{
				if (push_in)
					transaction_queue.Insert(0, trans);
				else
					transaction_queue.Add(trans);
			}
		}

		public void Kill_All_Transactions()
		{
			// The queue only holds items while a transaction is current, so clearing it here
			// covers all of them; do_abort only cancels a request still waiting for its response.
			if (current_transaction != null)
			{
				current_transaction.do_abort();
				current_transaction = null;
				transaction_queue.Clear();
			}
		}

		bool Load(Transaction transaction)
		{
			if (current_transaction != null)
				return false;
			current_transaction = transaction;
			transaction.issue();
			return true;
		}

		public bool busy
		{
			get { return (current_transaction != null || transaction_queue.Count > 0) ? true : false; }
		}
	}
}
