/*
 * Base for operations that deliver a Detail instead of signals; Target receives the producing
 * operation and its Detail.
 */
using System;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
	public abstract class DetailProcessingOperation : ProcessingOperation
	{
		public DetailProcessingOperation(Priority priority, System.Threading.CancellationToken cancellationToken) 
			 : base(priority, cancellationToken)
		{

		}
				
		public Action<ProcessingOperation, Detail> Target { get; set; }
	}
}
