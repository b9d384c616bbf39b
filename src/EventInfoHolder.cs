/*
 * Plain data holder that groups an event's subtype, caption, description and severity values.
 */
using System;

namespace InstrumentInterface
{
    public class EventInfoHolder
	{
		public Int32 SubType;
        public Int32 WhatToDoWithThis;
		public String Caption;
		public String Description;
		public Int32 Severity;		
	}

}
