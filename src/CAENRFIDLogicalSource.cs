using System;

namespace com.renvolor.RFIDLibrary
{  
	/// <summary>
	/// Provide all methods to manage the logical source of the reader
	/// </summary>
	public class CAENRFIDLogicalSource
	{ 
		/// <summary>
		/// Set only by the constructor and never changed, so every call from this object targets
		/// the same source name on the reader.
		/// </summary>
		private String Name;
		/// <summary>
		/// The reader that owns this source. Every operation here passes the call to it along with
		/// Name.
		/// </summary>
		private CAENRFIDReader MainReader;

		/// <summary>
		/// Only the library can create a source, so the name always comes from the reader and is
		/// not chosen freely by an application.
		/// </summary>
		protected internal CAENRFIDLogicalSource(CAENRFIDReader Reader, String name)
		{
			this.Name = name;
			this.MainReader = Reader;
				
		}
		/// <summary>
		/// Adds a Read Point to the actual source
		/// </summary>
		/// <param name="ReadPoint">the antenna port to add</param>
		public void AddReadPoint(String ReadPoint)
		{
			try
			{
				MainReader.AddReadPoint(Name, ReadPoint);
			}
			catch (CAENRFIDException e)
			{
				// Only CAENRFIDException is caught and rethrown. The new exception carries the old
				// one's ToString() text, so its message also holds the inner type name and stack
				// trace. Any other exception type passes through unwrapped. Every method in this
				// class follows the same pattern.
				throw new CAENRFIDException(e.ToString());
			}
						
		}
		/// <summary>
		///Removes a Read Point from the actual source
		/// </summary>
		/// <param name="ReadPoint">The antenna port to be removed</param>
		public void RemoveReadPoint(String ReadPoint)
		{
			try
			{
				MainReader.RemoveReadPoint(Name, ReadPoint);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Controls if a Read Point is inside the actual source (can be called also GetReadPointInSource)
		/// </summary>
		/// <param name="ReadPoint">the Read Point to be controlled</param>
		/// <returns><code>true</code> if the Read Point is inside the actual source, <code>false</code> otherwise</returns>
		public bool isReadPointPresent(String ReadPoint)
		{
			short status;
			try
			{
				// The reader reports membership as a short status rather than a bool.
				status = MainReader.GetReadPointInSource(Name, ReadPoint);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
			// Only a status of exactly 1 counts as present. Zero, any other positive value and any
			// negative value all return false.
			if (status == 1)
				return true;
			else return false;
		}
		/// <summary>
		/// Sets the Read Cycle parameter to the actual source
		/// </summary>
		/// <param name="value">The new Read Cycle value</param>
		public void SetReadCycle(int value)
		{
			try
			{
				// Source settings are addressed by a parameter id of CAENRFIDReader.Config. Each
				// setter must use the same id as its getter, or a value written here will be read
				// back from a different parameter.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_READCYCLE, value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the Read Cycle parameter of the actual source
		/// </summary>
		/// <returns>The Read Cycle parameter of the actual source</returns>
		public int GetReadCycle()
		{
			try
			{
				// Id 0, the same id SetReadCycle writes.
				return MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_READCYCLE);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Sets the Inventory Counts parameter of the actual source
		/// </summary>
		/// <param name="value">The new Inventory Counts value</param>
		public void SetInventoryCounts(int value)
		{
			try
			{
				// Id 10, paired with GetInventoryCounts.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_INV_COUNT, value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the Inventory Counts parameter of the actual source
		/// </summary>
		/// <returns>The Inventory Counts parameter of the actual source</returns>
		public int GetInventoryCounts()
		{
			try
			{
				return MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_INV_COUNT);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Sets the Inventory Dwell Time of the actual source
		/// </summary>
		/// <param name="value">the new Inventory Dwell Time value</param>
		public void SetInventoryDwellTime(int value)
		{
			try
			{
				// Id 8, paired with GetInventoryDwellTime.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_DWELL_TIME, value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the Inventory Dewell Time of the actual source
		/// </summary>
		/// <returns>The Inventory Dewell Time of the actual source</returns>
		public int GetInventoryDwellTime()
		{
			try
			{
				return MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_DWELL_TIME);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Sets the Inventory Quiet Time of the actual source
		/// </summary>
		/// <param name="value">the new Inventory Quiet Time value</param>
		public void SetInventoryQuietTime(int value)
		{
			try
			{
				// Id 15, paired with GetInventoryQuietTime.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_QUIETTIME, value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the Inventory Quiet Time of the actual source
		/// </summary>
		/// <returns>The Inventory Quiet Time of the actual source</returns>
		public int GetInventoryQuietTime()
		{
			try
			{
				return MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_QUIETTIME);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the actual source name
		/// </summary>
		/// <returns>the actual source name</returns>
		public String GetName()
		{
			// Returns the stored name without contacting the reader, so this call never throws.
			return Name;
		}
		//Operations
		/// <summary>
		/// General inventory function of the actual source (multi-bank multi-msk filters before inventory can be configured by "filter manager")
		/// </summary>
		/// <returns>An array of <c>CAENRFIDTag</c> with the available tags</returns>
		/// <exception cref="CAENRFIDException">thrown if an error occurs</exception>
		public CAENRFIDTag[] InventoryTag()
		{
			try
			{
				// A plain inventory passes bank 1, a null mask with zero length and position, no
				// flags and the shared empty subcommand. With a zero-length mask, no filter is
				// applied.
				return MainReader.InventoryTag(Name, 1, null, 0, 0, CAENRFIDLogicalSource.NoneInventoryFlag, SubCommandNone);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
				 
		}
		/// <summary>
		/// Subcommand inventory of the actual source (the classes InventoryParameters_Monza4, InventoryParameters_Monza4QT, InventoryParameters_M750
		///	can be used as helper for define the subcommand parameter, the class InventorySubCommand can be used for a generic subcommand).
		/// </summary>
		/// <param name="SubCommand">The inventory subcommand to use (for example CAENRFIDMonza4Sources.InventoryParameters_Monza4 class) </param>
		/// <exception cref="CAENRFIDException">thrown if an error occurs</exception>
		/// <returns>An array of <c>CAENRFIDTag</c> with the available tags</returns>
		public CAENRFIDTag[] InventoryTag(InventorySubCommand SubCommand)
		{
			try
			{
				// The SUBCOMMAND bit (65536) is what makes the reader use the SubCommand argument.
				// The overloads that take no subcommand send zero flags instead.
				return MainReader.InventoryTag(Name, 1, null, 0, 0, (ulong)InventoryFlag.SUBCOMMAND, SubCommand);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
				 
		}
		/// <summary>
		/// inventory function of the actual source
		/// </summary>
		/// <param name="Mask">the mask of the filter to be used</param>
		/// <param name="MaskLength">The length of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <returns>An array of available tags</returns>
		public CAENRFIDTag[] InventoryTag(byte[] Mask, short MaskLength, short Position)
		{
			try
			{
				// Bank 1 is used by every overload that takes no bank argument, so the mask is
				// matched against that bank.
				return MainReader.InventoryTag(Name, 1, Mask, MaskLength, Position, CAENRFIDLogicalSource.NoneInventoryFlag, SubCommandNone);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
				 
		}
		/// <summary>
		/// Subcommand inventory of the actual source (the classes InventoryParameters_Monza4, InventoryParameters_Monza4QT, InventoryParameters_M750
		///	can be used as helper for define the subcommand parameter, the class InventorySubCommand can be used for a generic subcommand).
		/// </summary>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="SubCommand">The inventory subcommand to use (for example CAENRFIDMonza4Sources.InventoryParameters_Monza4 class) </param>
		/// <exception cref="CAENRFIDException">thrown if an error occurs</exception>
		/// <returns>An array off available tags</returns>
		public CAENRFIDTag[] InventoryTag(byte[] Mask, short MaskLength, short Position, InventorySubCommand SubCommand)
		{
			try
			{
				return MainReader.InventoryTag(Name, 1, Mask, MaskLength, Position, (ulong)InventoryFlag.SUBCOMMAND, SubCommand);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
				 
		}
		/// <summary>
		/// inventory function of the actual source
		/// </summary>
		/// <param name="Bank">The memory bank on which perform the filter (1 :TID, 2 :User, 3 :Reserved)</param>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <returns>An array off available tags</returns>
		public CAENRFIDTag[] InventoryTag(short Bank, byte[] Mask, short MaskLength, short Position)
		{
			try
			{
				// Bank is passed through unchecked. Any range check happens in the reader, if at
				// all.
				return MainReader.InventoryTag(Name, Bank, Mask, MaskLength, Position, CAENRFIDLogicalSource.NoneInventoryFlag, SubCommandNone);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
				 
		}
		/// <summary>
		/// Subcommand inventory function of the actual source (the classes InventoryParameters_Monza4, InventoryParameters_Monza4QT, InventoryParameters_M750
		/// can be used as helper for define the subcommand parameter, the class InventorySubCommand can be used for a generic subcommand)
		/// </summary>
		/// <param name="Bank">The memory bank on which perform the filter (1 :TID, 2 :User, 3 :Reserved)</param>
		/// <param name="Mask">the mask of the filter to be used</param>
		/// <param name="MaskLength">the lenght of the filter mask</param>
		/// <param name="Position">the position starting to filter inside the EPC</param>
		/// <param name="SubCommand">The inventory subcommand to use (for example CAENRFIDMonza4Sources.InventoryParameters_Monza4 class) </param>
		/// <exception cref="CAENRFIDException">thrown if an error occurs</exception>
		/// <returns>An array off available tags</returns>
		public CAENRFIDTag[] InventoryTag(short Bank, byte[] Mask, short MaskLength, short Position, InventorySubCommand SubCommand)
		{
			try
			{
				// Flags are fixed to SUBCOMMAND alone, so no other inventory option can be
				// combined through this overload. Use the ulong Flag overloads to add options such
				// as RSSI.
				return MainReader.InventoryTag(Name, Bank, Mask, MaskLength, Position, (ulong)InventoryFlag.SUBCOMMAND, SubCommand);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
				 
		}

		/// <summary>
		/// Inventory function of the actual source with specified access flags
		/// </summary>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <returns>An array off available tags</returns>
		[Obsolete("Now Flag parameter is extended: use ulong Flag parameter override.")]
		public CAENRFIDTag[] InventoryTag(byte[] Mask, short MaskLength, short Position, short Flag)
		{
			try
			{
				// Casting a short to ulong sign-extends it. For example, Flag = -1 becomes
				// 0xFFFFFFFFFFFFFFFF and sets every flag bit, while any non-negative short keeps
				// its value.
				return MainReader.InventoryTag(Name, 1, Mask, MaskLength, Position, (ulong)Flag, SubCommandNone);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// Inventory function of the actual source with specified access flags
		/// </summary>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <returns>An array off available tags</returns>
		public CAENRFIDTag[] InventoryTag(byte[] Mask, short MaskLength, short Position, ulong Flag)
		{
			try
			{
				// The flag value is passed through as given, so callers combine InventoryFlag
				// values themselves. For example, RSSI | PHASE gives 1 + 8192 = 8193.
				return MainReader.InventoryTag(Name, 1, Mask, MaskLength, Position, Flag, SubCommandNone);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// Subcommand inventory function of the actual source with specified access flags
		/// </summary>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <param name="SubCommand">The inventory subcommand to use (for example CAENRFIDMonza4Sources.InventoryParameters_Monza4 class)</param>
		/// <returns>An array off available tags</returns>
		[Obsolete("Now Flag parameter is extended: use ulong Flag parameter override.")]
		public CAENRFIDTag[] InventoryTag(byte[] Mask, short MaskLength, short Position, short Flag, InventorySubCommand SubCommand)
		{
			try
			{
				// Here the subcommand is sent with the caller's flags as they are, and SUBCOMMAND
				// (65536) is not added. Include that bit in Flag if the reader needs it to use the
				// subcommand.
				return MainReader.InventoryTag(Name, 1, Mask, MaskLength, Position, (ulong)Flag, SubCommand);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// Subcommand inventory function of the actual source with specified access flags
		/// </summary>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <param name="SubCommand">The inventory subcommand to use (for example CAENRFIDMonza4Sources.InventoryParameters_Monza4 class)</param>
		/// <returns>An array off available tags</returns>
		public CAENRFIDTag[] InventoryTag(byte[] Mask, short MaskLength, short Position, ulong Flag, InventorySubCommand SubCommand)
		{
			try
			{
				// Same as above: the caller's Flag goes through unchanged, so the SUBCOMMAND bit
				// is not added automatically.
				return MainReader.InventoryTag(Name, 1, Mask, MaskLength, Position, Flag, SubCommand);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// Inventory function of the actual source with specified access flags
		/// </summary>
		/// <param name="bank">The memory bank on which perforn the filter (1 :TID, 2 :User, 3 :Reserved)</param>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <returns>An array off available tags</returns>
		[Obsolete("Now Flag parameter is extended: use ulong Flag parameter override.")]
		public CAENRFIDTag[] InventoryTag(short bank, byte[] Mask, short MaskLength, short Position, short Flag)
		{
			try
			{
				// The same sign-extension rule as the other short Flag overloads applies to
				// negative values.
				return MainReader.InventoryTag(Name, bank, Mask, MaskLength, Position, (ulong)Flag, SubCommandNone);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// Inventory function of the actual source with specified access flags
		/// </summary>
		/// <param name="bank">The memory bank on which perforn the filter (1 :TID, 2 :User, 3 :Reserved)</param>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <returns>An array off available tags</returns>
		public CAENRFIDTag[] InventoryTag(short bank, byte[] Mask, short MaskLength, short Position, ulong Flag)
		{
			try
			{
				return MainReader.InventoryTag(Name, bank, Mask, MaskLength, Position, Flag, SubCommandNone);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// Subcommand Inventory function of the actual source with specified access flags
		/// </summary>
		/// <param name="bank">The memory bank on which perforn the filter (1 :TID, 2 :User, 3 :Reserved)</param>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <param name="SubCommand">The inventory subcommand to use (for example CAENRFIDMonza4Sources.InventoryParameters_Monza4 class)</param>
		/// <returns>An array off available tags</returns>
		[Obsolete("Now Flag parameter is extended: use ulong Flag parameter override.")]
		public CAENRFIDTag[] InventoryTag(short bank, byte[] Mask, short MaskLength, short Position, short Flag, InventorySubCommand SubCommand)
		{
			try
			{
				return MainReader.InventoryTag(Name, bank, Mask, MaskLength, Position, (ulong)Flag, SubCommand);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}  
		/// <summary>
		/// Subcommand Inventory function of the actual source with specified access flags
		/// </summary>
		/// <param name="bank">The memory bank on which perforn the filter (1 :TID, 2 :User, 3 :Reserved)</param>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <param name="SubCommand">The inventory subcommand to use (for example CAENRFIDMonza4Sources.InventoryParameters_Monza4 class) </param>
		/// <returns>An array off available tags</returns>
		public CAENRFIDTag[] InventoryTag(short bank, byte[] Mask, short MaskLength, short Position, ulong Flag, InventorySubCommand SubCommand)
		{
			try
			{
				return MainReader.InventoryTag(Name, bank, Mask, MaskLength, Position, Flag, SubCommand);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// The function executes a single inventory according to the registered EventInventory SORs
		///	(Start Of Reading event, End Of Reading event and Inventory Event).
		/// </summary>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <returns><c>true</c> if the inventory succeed, <c>false</c> otherwise</returns>
		[Obsolete("Now Flag parameter is extended: use ulong Flag parameter override.")]
		public bool EventInventoryTag(byte[] Mask, short MaskLength, short Position, short Flag)
		{
			try
			{
				// Event inventory returns a success bool, and tags are delivered through the
				// registered events rather than as a return value.
				return MainReader.EventInventoryTag(Name, 1, Mask, MaskLength, Position, (ulong)Flag, SubCommandNone);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// The function executes a single inventory according to the registered EventInventory SORs
		///	(Start Of Reading event, End Of Reading event and Inventory Event).
		/// </summary>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <returns><c>true</c> if the inventory succeed, <c>false</c> otherwise</returns>
		public bool EventInventoryTag(byte[] Mask, short MaskLength, short Position, ulong Flag)
		{
			try
			{
				// Bank 1 is used because this overload takes no bank argument.
				return MainReader.EventInventoryTag(Name, 1, Mask, MaskLength, Position, Flag, SubCommandNone);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// Subcommand inventory function of the actual source with specified access flags
		/// </summary>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <param name="SubCommand">The inventory subcommand to use (for example CAENRFIDMonza4Sources.InventoryParameters_Monza4 class)</param>
		/// <returns><c>true</c> if the inventory succeed, <c>false</c> otherwise</returns>
		[Obsolete("Now Flag parameter is extended: use ulong Flag parameter override.")]
		public bool EventInventoryTag(byte[] Mask, short MaskLength, short Position, short Flag, InventorySubCommand SubCommand)
		{
			try
			{
				return MainReader.EventInventoryTag(Name, 1, Mask, MaskLength, Position, (ulong)Flag, SubCommand);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// Subcommand inventory function of the actual source with specified access flags
		/// </summary>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <param name="SubCommand">The inventory subcommand to use (for example CAENRFIDMonza4Sources.InventoryParameters_Monza4 class)</param>
		/// <returns><c>true</c> if the inventory succeed, <c>false</c> otherwise</returns>
		public bool EventInventoryTag(byte[] Mask, short MaskLength, short Position, ulong Flag, InventorySubCommand SubCommand)
		{
			try
			{
				// Flag goes through unchanged, so SUBCOMMAND must be set by the caller if the
				// reader needs it.
				return MainReader.EventInventoryTag(Name, 1, Mask, MaskLength, Position, Flag, SubCommand);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// Subcommand inventory function of the actual source with specified access flags
		/// </summary>
		/// <param name="Bank">The memory bank on which perform the filter (1 :TID, 2 :User, 3 :Reserved)</param>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <param name="SubCommand">The inventory subcommand to use (for example CAENRFIDMonza4Sources.InventoryParameters_Monza4 class)</param>
		/// <returns><c>true</c> if the inventory succeed, <c>false</c> otherwise</returns>
		[Obsolete("Now Flag parameter is extended: use ulong Flag parameter override.")]
		public bool EventInventoryTag(short Bank, byte[] Mask, short MaskLength, short Position, short Flag, InventorySubCommand SubCommand)
		{
			try
			{
				return MainReader.EventInventoryTag(Name, Bank, Mask, MaskLength, Position, (ulong)Flag, SubCommand);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// Subcommand inventory function of the actual source with specified access flags
		/// </summary>
		/// <param name="Bank">The memory bank on which perform the filter (1 :TID, 2 :User, 3 :Reserved)</param>
		/// <param name="Mask">The mask of the filter to be used</param>
		/// <param name="MaskLength">The lenght of the filter mask</param>
		/// <param name="Position">The position starting to filter inside the EPC</param>
		/// <param name="Flag">The flags to apply in the inventory operation</param>
		/// <param name="SubCommand">The inventory subcommand to use (for example CAENRFIDMonza4Sources.InventoryParameters_Monza4 class)</param>
		/// <returns><c>true</c> if the inventory succeed, <c>false</c> otherwise</returns>
		public bool EventInventoryTag(short Bank, byte[] Mask, short MaskLength, short Position, ulong Flag, InventorySubCommand SubCommand)
		{
			try
			{
				// The bank and the flags both go through to the reader unchanged.
				return MainReader.EventInventoryTag(Name, Bank, Mask, MaskLength, Position, Flag, SubCommand);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// Gets the data in the buffer for the actual source
		///	</summary>
		///	<returns>An array with the <c>CAENRFIDTag</c> in the source buffer</returns>

		public CAENRFIDTag[] GetBufferedData()
		{
			try
			{
				// Reads the whole buffer of this source.
				return MainReader.GetBufferedData(Name);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the buffer area of the actual source
		/// </summary>
		/// <param name="address">the buffer address</param>
		/// <param name="length">the buffer lenght</param>
		/// <returns>and array of <c>CAENRFIDTag</c>in the specified buffer area of the source</returns>
		public CAENRFIDTag[] GetBufferedData(int address, int length)
		{
			try
			{
				// Address and length are passed through without local bounds checks.
				return MainReader.GetBufferedData(Name, address, length);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}

		}
		/// <summary>
		/// Gets the source buffer size
		/// </summary>
		/// <returns>the source buffer size</returns>
		public int GetBufferSize()
		{
			// The initial zero is never returned, because a failed call throws instead.
			int n = 0;
			try
			{
				n = MainReader.GetBufferSize(Name);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
			return n;
		}
		/// <summary>
		/// Clears the source buffer
		/// </summary>
		public void ClearBuffer()
		{
			try
			{
				// Clears only the buffer of this source, since it is addressed by Name.
				MainReader.ClearBuffer(Name);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Reads the tag memory bank.
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		///	<param name="MemBank">Memory bank on which read operation is performed:
		///	<ul><li>EPC_C1G2_READ_RESERVED_PASSWORD = 0</li>
		/// <li>EPC_C1G2_READ_TID = 2</li>
		/// <li>EPC_C1G2_READ_USER = 3</li></ul></param>
		///	<param name="Address">The block starting to address to read</param>
		///	<param name="Length">The lenght of the bytes to read</param> 
		/// <returns>array of byte with the read data</returns>

		public byte[] ReadTagData_EPC_C1G2(CAENRFIDTag Tag, short MemBank, short Address, short Length)
		{
			try
			{
				// Tag must come from an inventory and must not have been released, per the
				// parameter docs above.
				return MainReader.ReadTagData_EPC_C1G2(Name, Tag, MemBank, Address, Length);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}

		/// <summary>
		/// Read tag memory bank inside the selected bank with filter (Note: this method will read all the three banks without auto-reselect).
		/// </summary>
		///<param name="BankMask">Memory bank on which perform the filter:
		///<ul><li>EPC_C1G2_LOCK_BANK_EPC = 1</li>
		///<li>EPC_C1G2_LOCK_BANK_TID = 2</li>
		///<li>EPC_C1G2_LOCK_BANK_USER = 3</li></ul></param>
		///	<param name="PositionMask">Position of the data in bits to perform the filter (subset of the selected bank)</param>
		///	<param name="LengthMask">Length of the data filter in bits</param>
		///	<param name="Mask">Value to select on memory bank</param>
		///<param name="MemBank">The memory bank to read,
		///	<ul><li> 0 = reserved</li>
		///	<li> 2= tid</li>
		///	<li> 3 = user</li>
		///</ul>
		///</param>
		///	<param name="Address">The block starting to address to read</param>
		///	<param name="Length">The lenght of the bytes to read</param> 
		///<returns>array of byte if reserved Block two byte of Kill Cmd password and two byte of Secure Erase Cmd password.</returns>

		public byte[] ReadTagData_EPC_C1G2(short BankMask, short PositionMask, short LengthMask, byte[] Mask, short MemBank, short Address, short Length)
		{
			try
			{
				// The filtered form selects tags by BankMask, PositionMask, LengthMask and Mask
				// instead of by a tag object.
				return MainReader.ReadTagData_EPC_C1G2(Name, BankMask, PositionMask, LengthMask, Mask, MemBank, Address, Length);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Read tag memory bank inside the selected bank with filter (Note: this method will read all the three banks without auto-reselect,
		///	in case of password protected operation, a pre-authenticate command must be called in case of the reader requires an authenticated tag). 
		/// </summary>
		///	<param name="BankMask">Memory bank on which perform the filter:
		///<ul><li>EPC_C1G2_LOCK_BANK_EPC = 1</li>
		///<li>EPC_C1G2_LOCK_BANK_TID = 2</li>
		///<li>EPC_C1G2_LOCK_BANK_USER = 3</li></ul></param>
		///	<param name="PositionMask">Position of the data in bits to perform the filter (subset of the selected bank)</param>
		///	<param name="LengthMask">Length of the data filter in bits</param>
		///	<param name="Mask">Value to select on memory bank</param>
		/// <param name="MemBank">Memory bank on which read operation is performed:
		///	<ul><li>EPC_C1G2_READ_RESERVED_PASSWORD = 0</li>
		/// <li>EPC_C1G2_READ_TID = 2</li>
		/// <li>EPC_C1G2_READ_USER = 3</li></ul></param>
		///	<param name="Address">The block starting to address to read</param>
		///	<param name="Length">The lenght of the bytes to read</param> 
		/// <param name="Password">Password set on reader</param>
		/// <returns>array of byte if reserved Block two byte of Kill Cmd password and two byte of Secure Erase Cmd password</returns>

		public byte[] ReadTagData_EPC_C1G2(short BankMask, short PositionMask, short LengthMask, byte[] Mask, short MemBank, short Address, short Length, int Password)
		{
			try
			{
				// Same filtered read as above, with the password also sent to the reader.
				return MainReader.ReadTagData_EPC_C1G2(Name, BankMask, PositionMask, LengthMask, Mask, MemBank, Address, Length, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		///
		/// Read tag memory bank
		///
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="MemBank">Memory bank on which read operation is performed:
		/// 	<ul><li>0 = reserved
		///			<li>1 = EPC
		///			<li>2 = TID
		///			<li>3 = USER
		///		</ul>
		/// </param>
		///
		/// <param name="Address">Starting Address for the read operation </param>
		/// <param name="Length">Length for the read operation</param>
		///
		/// <returns>array of byte if reserved Block two byte of Kill Cmd password and two byte of Secure Erase Cmd password.</returns>

		public byte[] ReadTagData_EPC_C1G2(CAENRFIDTag Tag, short MemBank, short Address, short Length, int Password)
		{
			try
			{
				return MainReader.ReadTagData_EPC_C1G2(Name, Tag, MemBank, Address, Length, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		///
		/// <summary>
		/// Read permalock bit
		/// </summary>
		///
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="MemBank">>Memory bank on which read operation is performed:
		///	<ul><li>EPC_C1G2_READ_RESERVED_PASSWORD = 0</li>
		/// <li>EPC_C1G2_READ_TID = 2</li>
		/// <li>EPC_C1G2_READ_USER = 3</li></ul></param>
		/// <param name="Blockptr"> EBV block pointer:
		///		<ul><li>0 = block 0</li>
		///		<li>32 = block 32</li>
		///		<li>64 = block 64</li>
		///		<li>96 = block 128</li></ul>
		/// </param>
		/// <param name="BlockRange">lock range:
		///	<ul><li>0 = 32 blocks</li>
		/// <li>1 = 64 blocks</li>
		/// <li>2 = 128 blocks</li>
		/// <li>3 = 256 blocks</li></ul>
		/// </param>
		/// <param name="Password">Password set on the reader</param>
		///
		/// <returns>0 = data unlocked<br></br>
		///			1 = data locked
		///</returns>
		public byte[] ReadBLockPermalock_EPC_C1G2(CAENRFIDTag Tag, short MemBank, short Blockptr, short BlockRange, int Password)
		{
			try
			{
				// The value goes to ReadBlockPermalock_EPC_C1G2 on the reader, although this
				// method's own name is spelled ReadBLockPermalock.
				return MainReader.ReadBlockPermalock_EPC_C1G2(Name, Tag, MemBank, Blockptr, BlockRange, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}		
		///
		/// <summary>
		/// Write tag memory
		/// </summary>
		///
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="MemBank">Memory bank on which write operation is performed:
		///	<ul><li>EPC_C1G2_READ_RESERVED_PASSWORD = 0</li>
		/// <li>EPC_C1G2_READ_USER = 3</li></ul></param>
		/// <param name="Address">Starting address for the write operation</param>
		/// <param name="Length">Length for the write operation</param>
		/// <param name="Data">>The data to write on the tag</param>
		///
		public void WriteTagData_EPC_C1G2(CAENRFIDTag Tag, short MemBank, short Address, short Length, byte[] Data)
		{
			try
			{
				// Length and Data.Length are not compared here, so a mismatch is left to the
				// reader.
				MainReader.WriteTagData_EPC_C1G2(Name, Tag, MemBank, Address, Length, Data);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Write tag memory bank inside the selected bank with filter (Note: this method will write all the three banks without auto-reselect).
		/// </summary>
		/// <param name="BankMask">Memory bank on which perform the filter:
		///<ul><li>EPC_C1G2_LOCK_BANK_EPC = 1</li>
		///<li>EPC_C1G2_LOCK_BANK_TID = 2</li>
		///<li>EPC_C1G2_LOCK_BANK_USER = 3</li></ul></param>
		///	<param name="PositionMask">Position of the data in bits to perform the filter (subset of the selected bank)</param>
		///	<param name="LengthMask">Length of the data filter in bits</param>
		///	<param name="Mask">Value to select on memory bank</param>
		/// <param name="MemBank">Memory bank on which write operation is performed:
		///	<ul><li>EPC_C1G2_READ_RESERVED_PASSWORD = 0</li>
		/// <li>EPC_C1G2_READ_USER = 3</li></ul></param>
		/// <param name="Address">Starting address for the write operation</param>
		/// <param name="Length">Length for the write operation</param>
		/// <param name="Data">>The data to write on the tag</param>
		public void WriteTagData_EPC_C1G2(short BankMask, short PositionMask, short LengthMask, byte[] Mask,
			short MemBank, short Address, short Length, byte[] Data)
		{
			try
			{
				MainReader.WriteTagData_EPC_C1G2(Name,BankMask, PositionMask, LengthMask, Mask, MemBank, Address, Length, Data);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}

		/// Write tag memory using block write (multiple of 2 words), must be used only for EM card.
		///
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="MemBank">Memory bank on which write operation is performed:
		///	<ul><li>EPC_C1G2_READ_RESERVED_PASSWORD = 0</li>
		/// <li>EPC_C1G2_READ_USER = 3</li></ul></param>
		/// <param name="Address">Starting address for the write operation</param>
		/// <param name="blockLength">a multiple of 2 word to write, can be reaported by inventory operation.</param>
		/// <param name="Length">Length for the write operation</param>
		/// <param name="Data">The data to write on the tag</param>
		///
		public void BlockWriteTagData_EPC_C1G2(CAENRFIDTag Tag, short MemBank, short Address, short blockLength, short Length, byte[] Data)
		{
			try
			{
				// blockLength and Length are separate arguments, and no relation between them is
				// enforced here.
				MainReader.BlockWriteTagData_EPC_C1G2(Name, Tag, MemBank, Address, blockLength, Length, Data);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}

		/// <summary>
		/// Write tag memory using block write (multiple of 2 words), must be used only for EM card.
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="MemBank">Memory bank on which write operation is performed:
		///	<ul><li>EPC_C1G2_READ_RESERVED_PASSWORD = 0</li>
		/// <li>EPC_C1G2_READ_USER = 3</li></ul></param>
		/// <param name="Address">Starting address for the write operation</param>
		/// <param name="blockLength">a multiple of 2 word to write, can be reaported by inventory operation.</param>
		/// <param name="Length">Length for the write operation</param>
		/// <param name="Data">The data to write on the tag</param>
		/// <param name="accessPassword">access password of the tag</param>
		public void BlockWriteTagData_EPC_C1G2(CAENRFIDTag Tag, short MemBank, short Address, short blockLength, short Length, byte[] Data, int accessPassword)
		{
			try
			{
				MainReader.BlockWriteTagData_EPC_C1G2(Name, Tag, MemBank, Address, blockLength, Length, Data, accessPassword);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}

		/// <summary>
		///	Change Permalocked bits state
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="MemBank">Memory bank on which perform the operation:
		///	<ul><li>EPC_C1G2_READ_RESERVED_PASSWORD = 0</li>
		/// <li>EPC_C1G2_READ_USER = 3</li></ul></param>
		/// <param name="BlockPtr">EPC blocks pointer:
		///		<ul><li>0 = EPC, 0 pointer</li>
		///		<li>32 = EPC, 32 pointer</li>
		///		<li>64 = EPC, 64 pointer</li>
		///		<li>96 = EPC, 128 pointer</li></ul>
		///	</param>
		/// <param name="BlockRange">Range of blocks to be affected:
		///		<ul><li>0 = 32 blocks</li>
		///		<li>1 = 64 blocks</li>
		///		<li>2 = 128 blocks</li>
		///		<li>3 = 256 blocks</li></ul>
		/// </param>
		/// <param name="Mask">Lock bit values:<br></br>
		///	For operation 0 = permalock locked <br></br>
		///	For operation 1 = permalock writable
		///	</param>
		/// <param name="SecurePassword">Password</param>
		/// 
		public void LockBlockPermaLock_EPC_C1G2(CAENRFIDTag Tag, short MemBank, short BlockPtr, short BlockRange, byte[] Mask, int SecurePassword)
		{
			try
			{
				// The reader method name is spelled Permalock while this method's name is spelled
				// PermaLock.
				MainReader.LockBlockPermalock_EPC_C1G2(Name, Tag, MemBank, BlockPtr, BlockRange, Mask, SecurePassword);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Write tag memory bank using the access password of the tag.
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="MemBank">Memory bank on which write operation is performed:
		///	<ul><li>EPC_C1G2_READ_RESERVED_PASSWORD = 0</li>
		/// <li>EPC_C1G2_READ_USER = 3</li></ul></param>
		/// <param name="Address">Starting address for the write operation</param>
		/// <param name="Length">Length for the write operation</param>
		/// <param name="Data">The data to write on the tag</param>
		/// <param name="Password">access password of the tag</param>

		public void WriteTagData_EPC_C1G2(CAENRFIDTag Tag, short MemBank, short Address, short Length, byte[] Data, int Password)
		{
			try
			{
				MainReader.WriteTagData_EPC_C1G2(Name, Tag, MemBank, Address, Length, Data, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Write tag memory bank inside the selected bank with filter using the access password of the tag.
		/// (Note: this method will write all the three banks without auto-reselect).
		/// </summary> 
		/// <param name="BankMask">Memory bank on which perform the filter:
		///<ul><li>EPC_C1G2_LOCK_BANK_EPC = 1</li>
		///<li>EPC_C1G2_LOCK_BANK_TID = 2</li>
		///<li>EPC_C1G2_LOCK_BANK_USER = 3</li></ul></param>
		///	<param name="PositionMask">Position of the data in bits to perform the filter (subset of the selected bank)</param>
		///	<param name="LengthMask">Length of the data filter in bits</param>
		///	<param name="Mask">Value to select on memory bank</param>
		/// <param name="MemBank">Memory bank on which write operation is performed:
		///	<ul><li>EPC_C1G2_READ_RESERVED_PASSWORD = 0</li>
		/// <li>EPC_C1G2_READ_USER = 3</li></ul></param>
		/// <param name="Address">Starting address for the write operation</param>
		/// <param name="Length">Length for the write operation</param>
		/// <param name="Data">The data to write on the tag</param>
		/// <param name="Password">The access password</param>
		public void WriteTagData_EPC_C1G2(short BankMask, short PositionMask, short LengthMask, byte[] Mask,
			short MemBank, short Address, short Length, byte[] Data, int Password)
		{
			try
			{
				MainReader.WriteTagData_EPC_C1G2(Name, BankMask, PositionMask, LengthMask, Mask, MemBank, Address, Length, Data, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Kill the tag.
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="Password">Password set on the tag</param>
		/// 
		public void KillTag_EPC_C1G2(CAENRFIDTag Tag, int Password)
		{
			try
			{
				// Kills the tag through the reader using the given password.
				MainReader.KillTag_EPC_C1G2(Name, Tag, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		///Kill tag memory bank inside the selected bank with filter (Note: this method will write all the three banks without auto-reselect).
		/// </summary>
		/// <param name="BankMask">Memory bank on which perform the filter:
		///<ul><li>EPC_C1G2_LOCK_BANK_EPC = 1</li>
		///<li>EPC_C1G2_LOCK_BANK_TID = 2</li>
		///<li>EPC_C1G2_LOCK_BANK_USER = 3</li></ul></param>
		///	<param name="PositionMask">Position of the data in bits to perform the filter (subset of the selected bank)</param>
		///	<param name="LengthMask">Length of the data filter in bits</param>
		///	<param name="Mask">Value to select on memory bank</param>
		/// <param name="Password">Password set on the tag</param>
		public void KillTag_EPC_C1G2(short BankMask, short PositionMask, short LengthMask, byte[] Mask, int Password)
		{
			try
			{
				// Filtered kill: it applies to whichever tags match the mask, not to a single tag
				// object.
				MainReader.KillTag_EPC_C1G2(Name, BankMask, PositionMask, LengthMask, Mask, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Program the Indentificatore Programming (ID) bank of the tag with the indicated @c NSI value (settable @c CAENRFIDTag.NSIType value).<br></br>
		///	If the tag Programming ID operation is disabled the command returns BANK_NOT_ENABLED error condition, which means
		///	that the tag does not support the ID bank operation or it is protected.<br></br>
		///	<b>Note</b>:
		///		<ul><li>this is a non-standard command issued by RFID readers which support the identification programming functionality
		///		(typically supplied with the tag as verified by @c ID_FLAG = 1)</li>
		///	<li>not compatible to all the tags that support custom special commands.</li></ul>
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="NSI">One of the NSI number supported by the tag</param>
		/// <exception cref="CAENRFIDException">Thrown in case of Exception</exception>
		public void ProgramID_EPC_C1G2(CAENRFIDTag Tag, short NSI)
		{
			try
			{
				// The NSI value is sent as given, and any BANK_NOT_ENABLED condition comes back
				// from the reader as an exception.
				MainReader.ProgramID_EPC_C1G2(Name, Tag, NSI);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		///
		/// <summary>
		/// Program the Indentificatore Programming (ID) bank of the tag.
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="NSI">One of the NSI number supported by the tag</param>
		/// <param name="Password">Access password of the tag</param>
		///
		public void ProgramID_EPC_C1G2(CAENRFIDTag Tag, short NSI, int Password)
		{
			try
			{
				MainReader.ProgramID_EPC_C1G2(Name, Tag, NSI, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}

		/// <summary>
		/// Program the Indentificatore Programming (ID) bank of the tag. This is similar to Program ID command, but it incorporate provision for block writes.
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="NSI">One of the NSI number supported by the tag</param>
		/// <param name="blockLength">a multiple of 2 word to write, can be reaported by inventory operation.</param>
		public void BlockProgramID_EPC_C1G2(CAENRFIDTag Tag, short NSI, short blockLength)
		{
			try
			{
				MainReader.BlockProgramID_EPC_C1G2(Name, Tag, NSI, blockLength);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}

		/// <summary>
		/// Program the Indentificatore Programming (ID) bank of the tag. This is similar to Program ID command, but it incorporate provision for block writes.
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="NSI">One of the NSI number supported by the tag</param>
		/// <param name="blockLength">a multiple of 2 word to write, can be reaported by inventory operation.</param>
		/// <param name="accessPassword">Access password of the tag</param>
		public void BlockProgramID_EPC_C1G2(CAENRFIDTag Tag, short NSI, short blockLength, int accessPassword)
		{
			try
			{
				MainReader.BlockProgramID_EPC_C1G2(Name, Tag, NSI, blockLength, accessPassword);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}


		/// <summary>
		///Lock a memory area of a tag
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="Payload">Lock bit values (10 bit).<br></br>
		///10 bits format (kill, access, EPC, TID, User bank):
		///	<ul><li>xx xx 00 00 00 (0) Read/Write</li>
		///	<li>xx xx 00 00 01 (1) Read/Write</li>
		///	<li>xx xx 00 10 00 (8) Read/Write</li>
		///	<li>xx xx 00 10 01 (9) Read/Write</li>
		///	<li>xx xx 01 00 00 (32) Read/Write</li>
		///	<li>xx xx 01 00 01 (33) Read/Write</li>
		///	<li>xx xx 01 10 00 (40) Read/Write</li>
		///	<li>xx xx 01 10 01 (41) Read/Write</li>
		///	<li>xx xx 10 00 00 (128) Read/Write</li>
		///	<li>xx xx 10 00 01 (129) Read/Write</li>
		///	<li>xx xx 10 10 00 (136) Read/Write</li>
		///	<li>xx xx 10 10 01 (137) Read/Write</li>
		///	<li>xx xx 11 00 00 (192) Read/Write</li>
		///	<li>xx xx 11 00 01 (193) Read/Write</li>
		///	<li>xx xx 11 10 00 (200) Read/Write</li>
		///	<li>xx xx 11 10 01 (201) Read/Write</li>
		///	<li>xx 11 xx xx xx (768) Read/Write (kill)</li>
		///	<li>xx 01 xx xx xx (256) Secured (kill)</li>
		///	<li>xx 10 xx xx xx (512) Permanent (kill)</li>
		///	<li>00 xx xx xx xx (0) Read/Write (pass)</li>
		///	<li>01 xx xx xx xx (256) Secured writable (pass)</li>
		///	<li>10 xx xx xx xx (512) Secured readable (pass)</li>
		///	<li>11 xx xx xx xx (768) Permanent (pass)</li></ul></param>
		///
		public void LockTag_EPC_C1G2(CAENRFIDTag Tag, int Payload)
		{
			try
			{
				// Payload is an int in the 10-bit layout documented above, and values outside that
				// layout are not rejected here.
				MainReader.LockTag_EPC_C1G2(Name, Tag, Payload);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Lock all the tags with filter (Note: this method will write all the three banks without auto-reselect)
		/// </summary>
		/// <param name="BankMask">Memory bank on which perform the filter:
		///<ul><li>EPC_C1G2_LOCK_BANK_EPC = 1</li>
		///<li>EPC_C1G2_LOCK_BANK_TID = 2</li>
		///<li>EPC_C1G2_LOCK_BANK_USER = 3</li></ul></param>
		///	<param name="PositionMask">Position of the data in bits to perform the filter (subset of the selected bank)</param>
		///	<param name="LengthMask">Length of the data filter in bits</param>
		///	<param name="Mask">Value to select on memory bank</param>
		/// <param name="Payload">Lock bit values (10 bit).<br></br>
		///10 bits format (kill, access, EPC, TID, User bank):
		///	<ul><li>xx xx 00 00 00 (0) Read/Write</li>
		///	<li>xx xx 00 00 01 (1) Read/Write</li>
		///	<li>xx xx 00 10 00 (8) Read/Write</li>
		///	<li>xx xx 00 10 01 (9) Read/Write</li>
		///	<li>xx xx 01 00 00 (32) Read/Write</li>
		///	<li>xx xx 01 00 01 (33) Read/Write</li>
		///	<li>xx xx 01 10 00 (40) Read/Write</li>
		///	<li>xx xx 01 10 01 (41) Read/Write</li>
		///	<li>xx xx 10 00 00 (128) Read/Write</li>
		///	<li>xx xx 10 00 01 (129) Read/Write</li>
		///	<li>xx xx 10 10 00 (136) Read/Write</li>
		///	<li>xx xx 10 10 01 (137) Read/Write</li>
		///	<li>xx xx 11 00 00 (192) Read/Write</li>
		///	<li>xx xx 11 00 01 (193) Read/Write</li>
		///	<li>xx xx 11 10 00 (200) Read/Write</li>
		///	<li>xx xx 11 10 01 (201) Read/Write</li>
		///	<li>xx 11 xx xx xx (768) Read/Write (kill)</li>
		///	<li>xx 01 xx xx xx (256) Secured (kill)</li>
		///	<li>xx 10 xx xx xx (512) Permanent (kill)</li>
		///	<li>00 xx xx xx xx (0) Read/Write (pass)</li>
		///	<li>01 xx xx xx xx (256) Secured writable (pass)</li>
		///	<li>10 xx xx xx xx (512) Secured readable (pass)</li>
		///	<li>11 xx xx xx xx (768) Permanent (pass)</li></ul></param>
		///	<exception cref="CAENRFIDException">Thrown in case of Exception</exception>
		public void LockTag_EPC_C1G2(short BankMask, short PositionMask, short LengthMask, byte[] Mask, int Payload)
		{
			try
			{
				// The filtered lock applies to every tag matching the mask.
				MainReader.LockTag_EPC_C1G2(Name,BankMask, PositionMask, LengthMask, Mask, Payload);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		
		/// <summary>
		/// Lock a memory area of a tag
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="Payload">Lock bit values (10 bit).<br></br>
		///10 bits format (kill, access, EPC, TID, User bank):
		///	<ul><li>xx xx 00 00 00 (0) Read/Write</li>
		///	<li>xx xx 00 00 01 (1) Read/Write</li>
		///	<li>xx xx 00 10 00 (8) Read/Write</li>
		///	<li>xx xx 00 10 01 (9) Read/Write</li>
		///	<li>xx xx 01 00 00 (32) Read/Write</li>
		///	<li>xx xx 01 00 01 (33) Read/Write</li>
		///	<li>xx xx 01 10 00 (40) Read/Write</li>
		///	<li>xx xx 01 10 01 (41) Read/Write</li>
		///	<li>xx xx 10 00 00 (128) Read/Write</li>
		///	<li>xx xx 10 00 01 (129) Read/Write</li>
		///	<li>xx xx 10 10 00 (136) Read/Write</li>
		///	<li>xx xx 10 10 01 (137) Read/Write</li>
		///	<li>xx xx 11 00 00 (192) Read/Write</li>
		///	<li>xx xx 11 00 01 (193) Read/Write</li>
		///	<li>xx xx 11 10 00 (200) Read/Write</li>
		///	<li>xx xx 11 10 01 (201) Read/Write</li>
		///	<li>xx 11 xx xx xx (768) Read/Write (kill)</li>
		///	<li>xx 01 xx xx xx (256) Secured (kill)</li>
		///	<li>xx 10 xx xx xx (512) Permanent (kill)</li>
		///	<li>00 xx xx xx xx (0) Read/Write (pass)</li>
		///	<li>01 xx xx xx xx (256) Secured writable (pass)</li>
		///	<li>10 xx xx xx xx (512) Secured readable (pass)</li>
		///	<li>11 xx xx xx xx (768) Permanent (pass)</li></ul></param>
		/// <param name="Password">>Password of the tag</param>
		///
		public void LockTag_EPC_C1G2(CAENRFIDTag Tag, int Payload, int Password)
		{
			try
			{
				MainReader.LockTag_EPC_C1G2(Name, Tag, Payload, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		
		/// <summary>
		/// Lock all the tags with filter (Note: this method will write all the three banks without auto-reselect)
		/// </summary>
		/// <param name="BankMask">Memory bank on which perform the filter:
		///<ul><li>EPC_C1G2_LOCK_BANK_EPC = 1</li>
		///<li>EPC_C1G2_LOCK_BANK_TID = 2</li>
		///<li>EPC_C1G2_LOCK_BANK_USER = 3</li></ul></param>
		///	<param name="PositionMask">Position of the data in bits to perform the filter (subset of the selected bank)</param>
		///	<param name="LengthMask">Length of the data filter in bits</param>
		///	<param name="Mask">Value to select on memory bank</param>
		/// <param name="Payload">Lock bit values (10 bit).<br></br>
		///10 bits format (kill, access, EPC, TID, User bank):
		///	<ul><li>xx xx 00 00 00 (0) Read/Write</li>
		///	<li>xx xx 00 00 01 (1) Read/Write</li>
		///	<li>xx xx 00 10 00 (8) Read/Write</li>
		///	<li>xx xx 00 10 01 (9) Read/Write</li>
		///	<li>xx xx 01 00 00 (32) Read/Write</li>
		///	<li>xx xx 01 00 01 (33) Read/Write</li>
		///	<li>xx xx 01 10 00 (40) Read/Write</li>
		///	<li>xx xx 01 10 01 (41) Read/Write</li>
		///	<li>xx xx 10 00 00 (128) Read/Write</li>
		///	<li>xx xx 10 00 01 (129) Read/Write</li>
		///	<li>xx xx 10 10 00 (136) Read/Write</li>
		///	<li>xx xx 10 10 01 (137) Read/Write</li>
		///	<li>xx xx 11 00 00 (192) Read/Write</li>
		///	<li>xx xx 11 00 01 (193) Read/Write</li>
		///	<li>xx xx 11 10 00 (200) Read/Write</li>
		///	<li>xx xx 11 10 01 (201) Read/Write</li>
		///	<li>xx 11 xx xx xx (768) Read/Write (kill)</li>
		///	<li>xx 01 xx xx xx (256) Secured (kill)</li>
		///	<li>xx 10 xx xx xx (512) Permanent (kill)</li>
		///	<li>00 xx xx xx xx (0) Read/Write (pass)</li>
		///	<li>01 xx xx xx xx (256) Secured writable (pass)</li>
		///	<li>10 xx xx xx xx (512) Secured readable (pass)</li>
		///	<li>11 xx xx xx xx (768) Permanent (pass)</li></ul></param>
		/// <param name="Password">Password of the tag</param>
		///	<exception cref="CAENRFIDException">Thrown in case of Exception</exception>
		public void LockTag_EPC_C1G2(short BankMask, short PositionMask, short LengthMask, byte[] Mask, int Payload, int Password)
		{
			try
			{
				MainReader.LockTag_EPC_C1G2(Name, BankMask, PositionMask, LengthMask, Mask, Payload, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Performs the 18000-6c Query.
		/// </summary>
		/// <returns>
		/// 	<c>True</c> if the first reply from Tag has 0x00 value
		///		<c>False</c> if the reply is different from 0x00 (for example h06, Select operation failed)
		/// </returns>
		public bool Query_EPC_C1G2()
		{
			try
			{
				// Runs a Query on this source and returns the reader's bool result.
				return MainReader.Query_EPC_C1G2(Name);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the replies of a previous Query command
		/// </summary>
		/// <returns>The replies of the Query</returns>
		public byte[] QueryAck_EPC_C1G2()
		{
			// The empty initial array is never returned on failure, because the catch rethrows.
			// The method returns either the reader's reply or throws.
			byte[] n = new byte[] { };
			try
			{
				n = MainReader.QueryAck_EPC_C1G2(Name);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
			return n;
		}

		/// <summary>
		/// Mark tag as untraceable
		/// </summary>
		///
		/// <param name="Tag">tag to be marked as untraceable</param>
		/// <param name="u">false: Zero or less untraceable<br></br>
		///			        true: selected device behavior unchanged</param>
		/// <param name="hideEPC">false: Selected device not required to hide EPC<br></br>
		///			        true: selected device may hide EPC</param>
		/// <param name="hideTID">
		///			<ul><li>0b00: Selected device not required to hide TID</li>
		///				<li>0b01: Selected device shall hide TID (Class-1 TID).<br></br>
		///  			        In this case Monza 6 IC uses HideUser bit to decide to reply in short mode or Custom Mode</li>
		///				<li>0b10: Selected device shall hide TID.<br></br>
		///        			  In this case the TID memory bank replies in custom mode or shorten mode</li>
		///				<li>0b11: Invalid. Selected tag shall consider this an error<br></br>
		///        			  (the untraceable state shall be considered invalid and no tag shall act upon the command extended).</li>
		///			</ul>
		///		</param>
		///<param name="hideUser">false: Selected device not required to hide user memory bank<br></br>
		///			        true: selected device shall hide user memory bank. EPC Length field in PC shall reflect zero or max untraceable EPC Length specified below.<br></br>
		///			        </param>
		///<param name="range">
		///			<ul><li>options=0: XPC_W2 bit7 reset and XPC_W2 bits0..6 represent max untraceable EPC Length</li>
		///				<li>options=1: XPC_W2 bit7 set and XPC_W2 bits4..6 reset and XPC_W2 bits0..3 represent zero untraceable EPC Memory length</li>
		///				<li>options=2: not applicable.</li>
		///				<li>options=3: not applicable (must be used with u = 0 only to untrace appropriately programmed singulated tags)</li>
		///			</ul>
		/// </param>
		/// <param name="newEPCLen">3<=newEPCLen<=31<br></br>
		/// Max desired updated EPC Length in words. When lengthControl = 5h, EPC memory bank replies in custom mode,<br></br>
		/// after successful verification of access password and newEPCLen. If EPC memory is unlocked and newEPCLen matches hide length</param>
		/// <param name="password">To implement the privacy mode functionality, a write to the access password at address 02h is required. 
		///			Two steps are required to implement the privacy mode. 
		///			First, a BlockWrite to access password word at logical address 02h is issued for value 
		///			(maskDesign bits AND password) OR maskDesignFlag. 
		///			Therefore if maskDesign!=0, only accessPassword portions specified by maskDesign are over-written
		///			and written back, leaving other portions of access password unchanged. 
		///			Second, a BlockPermalock to reserved bank address 04h is required for value (0x7FFE AND maskDesign). 
		///			This permalocks bits corresponding to maskDesign bits except the MSB bit.</param>
		public void Untraceable_EPC_C1G2(CAENRFIDTag Tag, bool u, bool hideEPC, byte hideTID, bool hideUser, ushort range, ushort newEPCLen, uint password)
		{
			try
			{
				// The arguments are passed through as given. The newEPCLen range of 3 to 31 stated
				// in the docs is not checked here.
				MainReader.Untraceable_EPC_C1G2(Name, Tag, u, hideEPC, hideTID, hideUser, range, newEPCLen, password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		///
		/// <summary>
		/// Authenticate the tag
		/// Replies, one or more ID report(s) and{- TAM2} might be returned. 
		///	If SenRep=1 and incReqRN=0, {- TAM2} is not returned. Else ({- TAM2} might be returned). 
		///	ID report (if returned) 2 to 12 word corresponding to CSI length. TAM2 one or two word. 
		///	If SenRep is set the Authenticate command is executed otherwise the authenticate command
		///	returns the outcome of verifying a prior authenticate command issued using the same connection.
		///	Verification Process: If verification succeeds (suitable ID report and TAM2 seen), 
		///	Transport protocol is configured to care for security based on rePhy, txPhy and rxPhy, 
		///	that are assigned to same-named variables in the PhyProtocolConfig function call. 
		///	If verification fails, message and Tag are suspect (unreliable, not authentic, unauthorized).
		/// The tag responds with its memory (usually EPC) length in the first two words received. If the length is valid, update of the reader must 
		///	rely on this length value. GEN2 AuthComm command.
		/// </summary>
		///
		/// <param name="Tag">The tag</param>
		/// <param name="senRep">Next reply from the tag is CSI || ID || TAM2 if required new authentication</param>
		/// <param name="incRepLen">If true the reply length is is variable and indicated by reply length</param>
		/// <param name="csi">Kind of Authenticate operation
		///		<ul><li>0b01: cryptographic suite 1 Tag authentication using a CMAC-AES-128<br></br>
		///			request from the reader with 16-byte challenge from the reader.</li>
		///			<li>0b10: cryptographic suite 2 Reader and tag mutual authentication using<br></br>
		///			CMAC-AES-128 request from the reader with 16-byte challenge from the reader.</li>
		///		</ul></param> 
		/// <param name="challenge">Challenge data can be trusted reader<br></br>
		///			16 bytes for csi 1,2 else invalid</param>
		/// <param name="repLen">Length of the reply from the tag</param>
		/// <param name="password">Password</param>
		/// <returns>The result of the authentication as char</returns>

		public byte[] Authenticate_EPC_C1G2(CAENRFIDTag Tag, bool senRep, bool incRepLen, char csi, byte[] challenge, short repLen, uint password)
		{
			try
			{
				// The challenge length of 16 bytes for csi 1 and 2 stated in the docs is not
				// checked locally.
				return MainReader.Authenticate_EPC_C1G2(Name, Tag, senRep, incRepLen, csi, challenge, repLen, password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		///
		///<summary>
		/// Sets the Q parameter for the actual source.
		/// </summary>
		///
		///<param name="Value">
		/// Q parameter value to set. The value must be lower than Max Q.
		/// </param>
		public void SetQ_EPC_C1G2(int Value)
		{
			// The range is checked before the reader is contacted. 0 and 15 are accepted, while 16
			// or -1 throw without any reader call. The Q relative to Max Q is not compared here.
			if (Value > 15 || Value < 0)
				throw new CAENRFIDException("@ Invalid parameter");
			try
			{
				// Id 3, paired with GetQ_EPC_C1G2.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_Q_VALUE, Value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		///
		///<summary>
		/// Gets the Q parameter for the actual source.
		/// </summary>
		///
		/// <returns>
		/// Q parameter of the actual source
		///</returns>
		public int GetQ_EPC_C1G2()
		{
			try
			{
				return MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_Q_VALUE);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		///
		///<summary>
		/// Sets the Min Q parameter for the actual source.
		/// </summary>
		///
		/// <param name="Value">Min Q value to set.Min Q value is an integer between 0 and 15 and must be lower than Max Q</param>
		public void SetMinQ_EPC_C1G2(int Value)
		{
			// The same 0 to 15 check as Q. Whether Min Q is lower than Max Q is not checked here.
			if (Value > 15 || Value < 0)
				throw new CAENRFIDException("@ Invalid parameter");
			try
			{
				// Id 11, paired with GetMinQ_EPC_C1G2.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_Q_MIN, Value);
			}

			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		///
		///
		///<summary>
		/// Gets the Min Q parameter for the actual source.
		/// </summary>
		///
		///<returns>
		/// Min Q parameter of the actual source
		///</returns>
		///
		public int GetMinQ_EPC_C1G2()
		{
			try
			{
				return MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_Q_MIN);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		///
		///<summary>
		/// Sets the MaxQ parameter for the actual source.
		/// </summary>
		///
		///<param name="Value">MaxQ value to set.MaxQ value is an integer between 0 and 15</param>
		public void SetMaxQ_EPC_C1G2(int Value)
		{
			// Accepts 0 to 15 only.
			if (Value > 15 || Value < 0)
				throw new CAENRFIDException("@ Invalid parameter");
			try
			{
				// Id 12, paired with GetMaxQ_EPC_C1G2.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_Q_MAX, Value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		///
		///<summary>
		/// Gets the MaxQ parameter for the actual source.
		/// </summary>
		///
		///<returns>
		///MaxQ parameter of the actual source
		///</returns>
		public int GetMaxQ_EPC_C1G2()
		{
			try
			{
				return MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_Q_MAX);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Sets the NumMinQ parameter for the actual source.
		/// </summary>
		///
		/// <param name="Value">NumMinQ value to set.NumMinQ value is an integer between 0 and 15</param>
		public void SetNumMinQ_EPC_C1G2(int Value)
		{
			// Accepts 0 to 15 only.
			if (Value > 15 || Value < 0)
				throw new CAENRFIDException("@ Invalid parameter");
			try
			{
				// Id 16, paired with GetNumMinQ_EPC_C1G2.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_NUM_MIN_Q, Value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		///
		///<summary>
		/// Gets the NumMinQ parameter for the actual source.
		/// </summary>
		///
		/// <returns>
		///NumMinQ parameter of the actual source
		///</returns>
		public int GetNumMinQ_EPC_C1G2()
		{
			try
			{
				return MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_NUM_MIN_Q);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
			
		/// <summary>
		/// Sets the SESSION EPC C1G2 value for the actual source.
		/// </summary>
		/// <param name="Value">
		/// Session value to set. Possible values are:
		/// <ul><li>EPC_C1G2_SESSION_S0- 0x00</li>
		/// <li>EPC_C1G2_SESSION_S1- 0x01</li>
		/// <li>EPC_C1G2_SESSION_S2 -0x10</li>
		/// <li>EPC_C1G2_SESSION_S3- 0x11</li></ul>
		/// </param>
		public void SetSession_EPC_C1G2(CAENRFIDLogicalSourceConstants Value)
		{ 
			try
			{
				// The enum's numeric value is sent as is, so the setting depends on how the
				// constants are numbered.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_SESSION, (int)Value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the Session value in the actual source.
		/// </summary>
		/// 
		/// <returns>
		/// The Session value in the actual source.
		/// The values can be:
		/// <ul><li>EPC_C1G2_SESSION_S0- 0x00</li>
		/// <li>EPC_C1G2_SESSION_S1- 0x01</li>
		/// <li>EPC_C1G2_SESSION_S2 -0x10</li>
		/// <li>EPC_C1G2_SESSION_S3- 0x11</li></ul>
		///</returns>
		public CAENRFIDLogicalSourceConstants GetSession_EPC_C1G2()
		{ 
			try
			{
				// Only 0 to 3 are mapped to a session constant.
				switch (MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_SESSION))
				{
					case 0:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S0;
					case 1:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S1;
					case 2:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S2;
					case 3:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S3;
				}
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
			// Reached when the reader returns a value other than 0 to 3. Such a value is reported
			// as S0.
			return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S0;
		}
		/// <summary>
		/// Set the Target value used in inventory of the actual source. In case of simple inventory will be used as Query parameter
		///	while in case of sub-command inventory such as Optimize or FastID will be used during the dedicated command.
		///	This value will be automatically switched if a successfully inventory gets a tag response.
		///	</summary>
		///	<param name="Value">Session value to set. Possible values are: 
		///		<ul><li>EPC_C1G2_SESSION_S0</li>
		///		<li>EPC_C1G2_SESSION_S1</li></ul>
		///	</param>
		public void SetTarget_EPC_C1G2(CAENRFIDLogicalSourceConstants Value)
		{
			try
			{
				// Id 5, paired with GetTarget_EPC_C1G2.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_TARGET, (int)Value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the Target value used in inventory of the actual source
		/// </summary>
		///	<returns>Target value used in inventory of the actual source. Possible values are: 
		///		<ul><li>EPC_C1G2_SESSION_S0</li>
		///		<li>EPC_C1G2_SESSION_S1</li></ul>
		///	</returns>
		public CAENRFIDLogicalSourceConstants GetTarget_EPC_C1G2()
		{
			try
			{
				// Only 0 and 1 are mapped, and any other value falls through to S0 below.
				switch (MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_TARGET))
				{
					case 0:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S0;
					case 1:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S1;
				}
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
			return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S0;
		}
		/// <summary>
		/// Set the Select value used in inventory of the actual source. In case of simple inventory will be used as QueryRep parameter
		///	while in case of sub-command inventory such as Optimize or FastID will be used during the subsequent commands.
		///	This value will be automatically switched if a successfully inventory gets a tag response.
		///	</summary>
		///	<param name="Value">Session value to set. Possible values are: 
		///		<ul><li>EPC_C1G2_SESSION_S0</li>
		///		<li>EPC_C1G2_SESSION_S2</li>
		///		<li>EPC_C1G2_SESSION_S3</li>
		///		<li>EPC_C1G2_SELECT_TARGET_SELECTEDFLAG</li></ul>
		///	</param>
		public void SetSelected_EPC_C1G2(CAENRFIDLogicalSourceConstants Value)
		{
			try
			{
				// Id 6, paired with GetSelected_EPC_C1G2.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_SELECTED, (int)Value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the Select value used in inventory of the actual source
		/// </summary>
		///	<returns>Select value used in inventory of the actual source. Possible values are: 
		///		<ul><li>EPC_C1G2_SESSION_S0</li>
		///		<li>EPC_C1G2_SESSION_S2</li>
		///		<li>EPC_C1G2_SESSION_S3</li>
		///		<li>EPC_C1G2_SELECT_TARGET_SELECTEDFLAG</li></ul>
		///	</returns>
		public CAENRFIDLogicalSourceConstants GetSelected_EPC_C1G2()
		{
			try
			{
				// Value 1 has no case here, so it falls through to the default below.
				switch (MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_SELECTED))
				{
					case 0:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S0;
					case 2:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S2;
					case 3:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S3;
					case 4:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_TARGET_SELECTEDFLAG;
				}
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
			// The fallback for this getter is S2, whereas the session and target getters fall back
			// to S0.
			return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S2;
		}
		////Auto manage the source behaviour
		public void ResetSession_EPC_C1G2()
		{
			try
			{
				// Resets the session state of this source on the reader.
				MainReader.ResetSession(Name);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Sets the Select Target of the actual source. This value specify the SL flag or denote the inventoried flag selection in the selective mask.
		///	The Select Target parameter will be used in select only subcommand executed prior to inventory operation. 
		/// </summary>
		///	<param name="Value">Select Target value to set. Possible values are: 
		///		<ul><li>EPC_C1G2_SELECT_TARGET_S0</li>
		///		<li>EPC_C1G2_SELECT_TARGET_S1</li>
		///		<li>EPC_C1G2_SELECT_TARGET_S2</li>
		///		<li>EPC_C1G2_SELECT_TARGET_S3</li>
		///		<li>EPC_C1G2_SELECT_TARGET_SELECTEDFLAG</li></ul>
		///	</param>
		public void SetSelectTarget_EPC_C1G2(CAENRFIDLogicalSourceConstants Value)
		{
			try
			{
				// Id 17, paired with GetSelectTarget_EPC_C1G2.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_SELECT_TARGET, (int)Value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the Select Target of the actual source.
		/// </summary>
		///	<returns>Select Target value of the actual source. Possible values are: 
		///		<ul><li>EPC_C1G2_SELECT_TARGET_S0</li>
		///		<li>EPC_C1G2_SELECT_TARGET_S1</li>
		///		<li>EPC_C1G2_SELECT_TARGET_S2</li>
		///		<li>EPC_C1G2_SELECT_TARGET_S3</li>
		///		<li>EPC_C1G2_SELECT_TARGET_SELECTEDFLAG</li></ul>
		///	</returns>
		public CAENRFIDLogicalSourceConstants GetSelectTarget_EPC_C1G2()
		{
			try
			{
				// Values 0 to 3 are returned as the session constants.
				switch (MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_SELECT_TARGET))
				{
					case 0:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S0;
					case 1:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S1;
					case 2:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S2;
					case 3:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S3;
					default:
						// Any value other than 0 to 3 is reported as SELECTEDFLAG, so an
						// unexpected reader value cannot be told apart from it.
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_TARGET_SELECTEDFLAG;
				}
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Sets the Select action of the actual source. This value specify the action will be executed on the flag during the command.
		/// </summary>
		/// <param name="Value">
		/// Select Action value to set. Possible values are:
		/// </param> 
		///  <ul><li>EPC_C1G2_SELECT_ACTION_000</li>
		///  <li>EPC_C1G2_SELECT_ACTION_001</li>
		///  <li>EPC_C1G2_SELECT_ACTION_010</li>
		///  <li>EPC_C1G2_SELECT_ACTION_011</li>
		///  <li>EPC_C1G2_SELECT_ACTION_100</li>
		///  <li>EPC_C1G2_SELECT_ACTION_101</li>
		///  <li>EPC_C1G2_SELECT_ACTION_110</li>
		///  <li>EPC_C1G2_SELECT_ACTION_111</li></ul>
		public void SetSelectAction_EPC_C1G2(CAENRFIDLogicalSourceConstants Value)
		{
			try
			{
				// Id 18, paired with GetSelectAction_EPC_C1G2.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_SELECT_ACTION, (int)Value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <returns>
		/// Select Action value of the actual source. Possible values are the one expected by the <c>SetSelectAction</c> parameter.
		/// </returns>
		public CAENRFIDLogicalSourceConstants GetSelectAction_EPC_C1G2()
		{
			try
			{
				// Values 0 to 7 each get a case. Anything from 7 upward, and any negative value,
				// reaches the default.
				switch (MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_SELECT_ACTION))
				{
					case 0:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S0;
					case 1:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S1;
					case 2:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S2;
					case 3:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S3;
					case 4:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_TARGET_SELECTEDFLAG;
					case 5:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_ACTION_101;
					case 6:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_ACTION_110;
					default:
						return CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_ACTION_111;
				}
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Sets the Select Truncate value of the actual source.
		/// </summary>
		/// <param name="Value">Select Truncate value. Possible values are:
		/// <ul><li>EPC_C1G2_TRUNCATE_DISABLE</li>
		/// <li>EPC_C1G2_TRUNCATE_ENABLE</li></ul>
		/// </param>
		public void SetSelectTruncate_EPC_C1G2(CAENRFIDLogicalSourceConstants Value)
		{
			try
			{
				// Id 19, paired with GetSelectTruncate_EPC_C1G2.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_SELECT_TRUNCATE, (int)Value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the Select Truncate value of the actual source.
		/// </summary>
		/// <returns>
		/// Select Truncate value of the actual source.<br></br>
		/// Possible values are:
		/// <ul><li>EPC_C1G2_TRUNCATE_DISABLE</li>
		/// <li>EPC_C1G2_TRUNCATE_ENABLE</li></ul>
		///</returns>
		public CAENRFIDLogicalSourceConstants GetSelectTruncate_EPC_C1G2()
		{
			try
			{
				// Only zero and non-zero are told apart: 0 gives one constant, and every other
				// value gives the second.
				if (MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_G2_SELECT_TRUNCATE) == 0)
					return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S0;
				return CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S1;
			
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		///
		///<summary>
		/// Custom command
		/// </summary>
		///
		///<param name="SubCmd">custom command</param>
		///<param name="Tag">tag</param>
		///<param name="TxLen">data length  (in bytes!!!)</param>
		///<param name="Data">data</param>
		///<param name="RxLen">expected reply length</param>
		///
		public byte[] CustomCommand_EPC_C1G2(CAENRFIDTag Tag, byte SubCmd, short TxLen, byte[] Data, short RxLen)
		{
			try
			{ 
				// TxLen counts bytes, and it is not checked against Data.Length here.
				return MainReader.CustomCMD_EPC_C1G2(Name, Tag, SubCmd, TxLen, Data, RxLen);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Custom Command
		/// </summary>
		/// <param name="SubCmd">Custom command</param>
		/// <param name="Tag">>Tag</param>
		/// <param name="TxLen">Data length (in bytes!!!)</param>
		/// <param name="Data">Data</param>
		/// <param name="RxLen">Expected reply length</param>
		/// <param name="Password">Access password of the tag</param>
		///
		public byte[] CustomCommand_EPC_C1G2(CAENRFIDTag Tag, byte SubCmd, short TxLen, byte[] Data, short RxLen, int Password)
		{
			try
			{
				return MainReader.CustomCMD_EPC_C1G2(Name, Tag, SubCmd, TxLen, Data, RxLen, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		///Set the Tag's User Memory in Read-Protect Mode
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		///
		public void NXP_ReadProtect(CAENRFIDTag Tag)
		{
			try
			{
				MainReader.NXP_ReadProtect(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Set the Tag's User Memory in Read-Protect Mode
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="Password">Password set on the Reader</param>
		///
		public void NXP_ReadProtect(CAENRFIDTag Tag, int Password)
		{
			try
			{
				MainReader.NXP_ReadProtect(Name, Tag, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Reset the Tag Read-Protect Mode.
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="Password">>Password set on the Reader</param>
		///
		public void NXP_ResetReadProtect(CAENRFIDTag Tag, int Password)
		{
			try
			{
				MainReader.NXP_ResetReadProtect(Name, Tag, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Set EAS bit for a given tag
		/// </summary>
		///
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="EAS">EAS flag value (true or false). This works on SL flag state</param>
		/// <param name="Password">Required password.</param>
		///
		public void NXP_ChangeEAS(CAENRFIDTag Tag, bool EAS, int Password)
		{
			try
			{
				MainReader.NXP_ChangeEAS(Name, Tag, EAS, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}

		/// <summary>
		///  Reset SL bit for tag that have EAS bit = 1 (activated)
		/// </summary>
		/// <returns>UID of tag which executes the command</returns>
		public byte[] NXP_EAS_Alarm()
		{
			byte[] UID;
			// The reader call requires a tag argument, and this one is built locally with a
			// one-byte id rather than taken from an inventory.
			CAENRFIDTag Tag = new CAENRFIDTag(new byte[1], 1, null);
			try
			{
				UID = MainReader.NXP_EAS_Alarm(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
			// Returns the id reported by whichever tag answered the alarm command.
			return UID;
		}
		/// <summary>
		/// Set the Tag in Calibration Mode (Method obsolete)
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		[Obsolete("This method is obsolete and must not be used in any case")]
		public void NXP_Calibrate(CAENRFIDTag Tag)
		{
			try
			{
				MainReader.NXP_Calibrate(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Set the Tag in Calibration Mode (Method obsolete)
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="Password">Password set on the Reader</param>
		[Obsolete("This method is obsolete and must not be used in any case")]
		public void NXP_Calibrate(CAENRFIDTag Tag, int Password)
		{
			try
			{
				MainReader.NXP_Calibrate(Name, Tag, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Modify the tag autotune default configuration.<br></br>
		/// Actually this function is supported only by UCODE8 tags (UCODE9 and follow support to specify this configuration in the normal inventory operation as call with first parameter as Constant.GET_AUTHENTICATION_FORMAT)
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="ConfigWord">Select value. Possible values are:
		/// <ul><li>0x0F01: EPC-only Format (80-bit tags), No Autotune, LF = 640 kHz, Profile 1</li>
		/// <li>0x0F02: EPC-only Format (128-bit tags), No Autotune, LF = 640 kHz, Profile 1</li>
		/// <li>0x0F03: EPC + TID, XPC, 80-bit EPC, No Autotune, LF = 640 kHz, Profile 1</li>
		/// <li>0x0F04: EPC + TID, XPC, 128-bit EPC, No Autotune, LF = 640 kHz, Profile 1</li>
		/// <li>0x0F05: EPC with Authentication Enabled, XPC, 16-word EPC/PC, No Autotune, LF = 640 kHz, Profile 1</li>
		/// <li>0x0F06: EPC + Tag-Maker model information, XPC, 80-bit EPC, No Autotune, LF = 640 kHz, Profile 1</li>
		/// <li>0x0F07: EPC + Tag-Maker model information, XPC, 128-bit EPC, No Autotune, LF = 640 kHz, Profile 1</li>
		/// <li>0x0F11: EPC-only Format (80-bit tags), Autotune, FCL = 570 kHz, Profile 1, Reverb Mode = Any Reverb</li>
		/// <li>0x0F12: EPC-only Format (128-bit tags), Autotune, FCL = 570 kHz, Profile 1, Reverb Mode = Any Reverb</li>
		/// <li>0x0F13: EPC + TID, XPC, 80-bit EPC, Autotune, FCL = 570 kHz,Profile 1, Reverb Mode = Any Rever</li>
		/// <li>0x0F14: EPC + TID, XPC, 128-bit EPC, Autotune, FCL = 570 kHz, Profile 1, Reverb Mode = Any Reverb</li>
		/// <li>0x0F15: EPC with Authentication Enabled, XPC, 16-word EPC/PC, Autotune, FCL = 570 kHz,Profile 1, Reverb Mode = Any Reverb</li>
		/// <li>0x0F16: EPC + Tag-Maker model information, XPC, 80-bit EPC, Autotune, FCL = 570 kHz, Profile 1, Reverb Mode = Any Reverb</li>
		/// <li>0x0F17: EPC + Tag-Maker model information, XPC, 128-bit EPC, Autotune, FCL = 570 kHz, Profile 1, Reverb Mode = Any Reverb</li></ul>
		/// </param>
		public void NXP_ChangeConfig(CAENRFIDTag Tag, ushort ConfigWord)
		{
			try
			{
				MainReader.NXP_ChangeConfig(Name, Tag, ConfigWord);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		///  Modify the tag autotune configuration.
		/// </summary>
		/// <param name="Tag">Tag found during an Inventory and not released</param>
		/// <param name="ConfigWord">Select value. Possible values are:
		/// <ul><li>0x0F11: EPC-only Format (80-bit tags), Autotune, FCL = 570 kHz, Profile 1, Reverb Mode = Any Reverb</li>
		/// <li>0x0F12: EPC-only Format (128-bit tags), Autotune, FCL = 570 kHz, Profile 1, Reverb Mode = Any Reverb</li>
		/// <li>0x0F13: EPC + TID, XPC, 80-bit EPC, Autotune, FCL = 570 kHz,Profile 1, Reverb Mode = Any Rever</li>
		/// <li>0x0F14: EPC + TID, XPC, 128-bit EPC, Autotune, FCL = 570 kHz, Profile 1, Reverb Mode = Any Reverb</li>
		/// <li>0x0F15: EPC with Authentication Enabled, XPC, 16-word EPC/PC, Autotune, FCL = 570 kHz,Profile 1, Reverb Mode = Any Reverb</li>
		/// <li>0x0F16: EPC + Tag-Maker model information, XPC, 80-bit EPC, Autotune, FCL = 570 kHz, Profile 1, Reverb Mode = Any Reverb</li>
		/// <li>0x0F17: EPC + Tag-Maker model information, XPC, 128-bit EPC, Autotune, FCL = 570 kHz, Profile 1, Reverb Mode = Any Reverb</li></ul></param>
		/// <param name="Password">Password set on the Reader</param>
		/// <exception cref="CAENRFIDException">Thrown in case of Exception</exception>
		public void NXP_ChangeConfig(CAENRFIDTag Tag, ushort ConfigWord, int Password)
		{
			try
			{
				MainReader.NXP_ChangeConfig(Name, Tag, ConfigWord, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}

		/// <summary>
		/// Performs a normal inventory of NXP UCode8 tags and read their brand identifier if available.
		/// </summary>
		/// <returns>An array of UCode8 tags</returns>
		public CAENRFIDTag_NXP_UCODE8[] NXP_InventoryWithBrandIdentifier()
		{
			try
			{
				// Brand identifier extraction is switched on only for the duration of this
				// inventory and then switched off again, also when the inventory throws.
				MainReader.NXP_EnableBrandIdentifier(Name, true);
				try
				{
					return MainReader.NXP_InventoryWithBrandIdentifier(Name);
				}
				finally
				{
					// Runs after the inventory has returned, so the tags it returns already carry
					// the brand identifier.
					MainReader.NXP_EnableBrandIdentifier(Name, false);
				}
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}

		/// <summary>
		/// If the NXP UCode8 is present this function enable the extraction of brandIdentifier during inventory operation.
		/// </summary>
		/// <para>
		/// Causes side effect if inventory operation is synchronized with different thread!
		/// </para>
		public void NXP_EnableBrandIdentifier(bool Enable)
		{
			try
			{
				// This setting persists on the reader and affects later inventories from any
				// thread until it is changed again.
				MainReader.NXP_EnableBrandIdentifier(Name, Enable);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}

		/// <summary>
		/// Extract NXP_UCode8 brandIdentifier from the give <c>CAENRFIDTag</c> list.<br></br>
		/// A brandIdentifier can be added to a <c>CAENRFIDTag</c> using
		/// <c>NXP_EnableBrandIdentifier(true)</c> or during inventory when the flag <c>CAENRFIDLogicalSource.InventoryFlag.PC</c> is enabled.
		/// </summary>
		/// <param name="tags">
		/// Tag extracted with <c>InventoryTag()</c> operation
		/// </param>
		/// <returns>
		/// <c>CAENRFIDTag_NXP_UCODE8[]</c> array with all the input tag typed as NXP_UCODE8
		/// </returns>
		public CAENRFIDTag_NXP_UCODE8[] BrandIdentifierFromTags(CAENRFIDTag[] tags)
		{
			try
			{
				// Does not use Name. The conversion works only on the given tags.
				return MainReader.BrandIdentifierFromTags(tags);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}

		/// <summary>
		/// Same of <c>BrandIdentifierFromTag(CAENRFIDTag[] tags)</c> but can be used for notification.
		///	</summary>
		///	<param name="notifications">
		///	Notifications extracted with inventory operation
		///</param>
		///<returns>
		/// <c>CAENRFIDTag_NXP_UCODE8[]</c> array with all the input tag typed as NXP_UCODE8
		///</returns>
		public CAENRFIDTag_NXP_UCODE8[] BrandIdentifierFromNotifications(CAENRFIDNotify[] notifications)
		{
			try
			{
				// Does not use Name. It works only on the given notifications.
				return MainReader.BrandIdentifierFromNotifications(notifications);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Perform a lock operation on the choosen device
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="Payload">the payload</param>
		public void Hitachi_ReadLock(CAENRFIDTag Tag, short Payload)
		{
			try
			{
				MainReader.Hitachi_ReadLock(Name, Tag, Payload);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Perform a lock operation on the choosen device
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="Payload">the payload</param>
		/// <param name="Password">the password</param>
		public void Hitachi_ReadLock(CAENRFIDTag Tag, short Payload, int Password)
		{
			try
			{
				MainReader.Hitachi_ReadLock(Name, Tag, Payload, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Write a memory bank of the tag
		/// </summary>
		/// <param name="Tag">>the tag</param>
		/// <param name="MemBank">the memory bank</param>
		/// <param name="Address">the block address to start writing</param>
		/// <param name="Length">the block lenght in bytes</param>
		/// <param name="Data">the data</param>
		public void Hitachi_WriteMultipleWords(CAENRFIDTag Tag, short MemBank, short Address, short Length, byte[] Data)
		{
			try
			{
				MainReader.Hitachi_WriteMultipleWords(Name, Tag, MemBank, Address, Length, Data);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Write a memory bank of the tag
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="MemBank">the memory bank</param>
		/// <param name="Address">the block address to start writing</param>
		/// <param name="Length">the block lenght in bytes</param>
		/// <param name="Data">the data</param>
		/// <param name="Password">the password</param>
		public void Hitachi_WriteMultipleWords(CAENRFIDTag Tag, short MemBank, short Address, short Length, byte[] Data, int Password)
		{
			try
			{
				MainReader.Hitachi_WriteMultipleWords(Name, Tag, MemBank, Address, Length, Data, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Perform a lock operation on the choosen device
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="BlockNum">the blocknumber</param>
		/// <param name="UserPassword">the userpassword</param>
		/// <param name="Payload">the payload</param>
		public void Hitachi_BlockLock(CAENRFIDTag Tag, byte BlockNum, int UserPassword, byte Payload)
		{
			try
			{
				MainReader.Hitachi_BlockLock(Name, Tag, BlockNum, UserPassword, Payload);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Perform a lock operation on the choosen device
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="BlockNum">the blocknumber</param>
		/// <param name="UserPassword">the user password</param>
		/// <param name="Payload">the payload</param>
		/// <param name="Password">the password</param>
		public void Hitachi_BlockLock(CAENRFIDTag Tag, byte BlockNum, int UserPassword, byte Payload, int Password)
		{
			try
			{
				MainReader.Hitachi_BlockLock(Name, Tag, BlockNum, UserPassword, Payload, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Perform a read lock operation on the choosen device
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="BlockNum">the blocknumber</param>
		/// <param name="UserPassword">the user password</param>
		/// <param name="Payload">the payload</param>
		public void Hitachi_BlockReadLock(CAENRFIDTag Tag, byte BlockNum, int UserPassword, byte Payload)
		{
			try
			{
				MainReader.Hitachi_BlockReadLock(Name, Tag, BlockNum, UserPassword, Payload);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Perform a read lock operation on the choosen device
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="BlockNum">the blocknumber</param>
		/// <param name="UserPassword">the user password</param>
		/// <param name="Payload">the payload</param>
		/// <param name="Password">the password</param>
		public void Hitachi_BlockReadLock(CAENRFIDTag Tag, byte BlockNum, int UserPassword, byte Payload, int Password)
		{
			try
			{
				MainReader.Hitachi_BlockReadLock(Name, Tag, BlockNum, UserPassword, Payload, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Get the system information of the tag memory
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <returns>the data in an array of bytes</returns>
		public byte[] Hitachi_GetSystemInformation(CAENRFIDTag Tag)
		{
			try
			{
				return MainReader.Hitachi_GetSystemInformation(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Get the system information of the tag memory
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="Password">the password</param>
		/// <returns>the data in an array of bytes</returns>
		public byte[] Hitachi_GetSystemInformation(CAENRFIDTag Tag, int Password)
		{
			try
			{
				return MainReader.Hitachi_GetSystemInformation(Name, Tag, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Set the attenuate level of the tag
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="Level">the attenuate level</param>
		/// <param name="LevelLock">whether or not to lock the level</param>
		public void Hitachi_SetAttenuate(CAENRFIDTag Tag, byte Level, bool LevelLock)
		{
			try
			{
				MainReader.Hitachi_SetAttenuate(Name, Tag, Level, LevelLock);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Set the attenuate level of the tag
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="Level">the attenuate level</param>
		/// <param name="LevelLock">whether or not to lock the level</param>
		/// <param name="Password">the password</param>
		public void Hitachi_SetAttenuate(CAENRFIDTag Tag, byte Level, bool LevelLock, int Password)
		{
			try
			{
				MainReader.Hitachi_SetAttenuate(Name, Tag, Level, LevelLock, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Refresh the number of write operation of fujitsu tag
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="Option">normal refresh or forced rewrite operation</param>
		public void Fujitsu_Refresh(CAENRFIDTag Tag, byte Option)
		{
			try
			{
				MainReader.Fujitsu_Refresh(Name, Tag, Option);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Refresh the number of write operation of fujitsu tag
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="Option">normal refresh or forced rewrite operation</param>
		/// <param name="Password">the password</param>
		public void Fujitsu_Refresh(CAENRFIDTag Tag, byte Option, int Password)
		{
			try
			{
				MainReader.Fujitsu_Refresh(Name, Tag, Option, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Run the change the one word lock command and enable or disable page layer writing operations
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="MemBank">the mem bank to lock</param>
		/// <param name="WordPtr">the word pointer to lock</param>
		/// <param name="Payload">the lock word value</param>
		/// <param name="UserPassword">the user password</param>
		public void Fujitsu_ChgWordLock(CAENRFIDTag Tag, byte MemBank, short WordPtr, byte Payload, int UserPassword)
		{
			try
			{
				MainReader.Fujitsu_ChgWordLock(Name, Tag, MemBank, WordPtr, Payload, UserPassword);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Run the change the one word lock command and enable or disable page layer writing operations
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="MemBank">the mem bank to lock</param>
		/// <param name="WordPtr">the word pointer to lock</param>
		/// <param name="Payload">the lock word value</param>
		/// <param name="UserPassword">the user password</param>
		/// <param name="Password">the password</param>
		public void Fujitsu_ChgWordLock(CAENRFIDTag Tag, byte MemBank, short WordPtr, byte Payload, int UserPassword, int Password)
		{
			try
			{
				MainReader.Fujitsu_ChgWordLock(Name, Tag, MemBank, WordPtr, Payload, UserPassword, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Run the change the one word lock command and enable or disable page layer writing operations
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="BlockGroupPtr">the block group to lock</param>
		/// <param name="Payload">the payload</param>
		/// <param name="UserPassword">the user password</param>
		public void Fujitsu_ChgBlockLock(CAENRFIDTag Tag, byte BlockGroupPtr, int Payload, int UserPassword)
		{
			try
			{
				MainReader.Fujitsu_ChgBlockLock(Name, Tag, BlockGroupPtr, Payload, UserPassword);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Run the change the one word lock command and enable or disable page layer writing operations
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="BlockGroupPtr">the block group to lock</param>
		/// <param name="Payload">the payload</param>
		/// <param name="UserPassword">the user password</param>
		/// <param name="Password">the password</param>
		public void Fujitsu_ChgBlockLock(CAENRFIDTag Tag, byte BlockGroupPtr, int Payload, int UserPassword, int Password)
		{
			try
			{
				MainReader.Fujitsu_ChgBlockLock(Name, Tag, BlockGroupPtr, Payload, UserPassword, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Run the fujitsu read block lock operation
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="BlockGroupPtr">the block group pointer to be read</param>
		/// <returns>the data</returns>
		public byte[] Fujitsu_ReadBlockLock(CAENRFIDTag Tag, byte BlockGroupPtr)
		{
			try
			{
				return MainReader.Fujitsu_ReadBlockLock(Name, Tag, BlockGroupPtr);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Run the fujitsu read block lock operation
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="BlockGroupPtr">the block group pointer to be read</param>
		/// <param name="Password">the password</param>
		/// <returns>the data</returns>
		public byte[] Fujitsu_ReadBlockLock(CAENRFIDTag Tag, byte BlockGroupPtr, int Password)
		{
			try
			{
				return MainReader.Fujitsu_ReadBlockLock(Name, Tag, BlockGroupPtr, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Change the fujitsu block lock command
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="BlockGroupPtr">the block group pointer</param>
		/// <param name="NewPassword">the new password</param>
		/// <param name="OldPassword">the old password</param>
		public void Fujitsu_ChgBlockGroupPassword(CAENRFIDTag Tag, byte BlockGroupPtr, int NewPassword, int OldPassword)
		{
			try
			{
				MainReader.Fujitsu_ChgBlockGroupPassword(Name, Tag, BlockGroupPtr, NewPassword, OldPassword);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Change the fujitsu block lock command
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="BlockGroupPtr">the block group pointer</param>
		/// <param name="NewPassword">the new password</param>
		/// <param name="OldPassword">the old password</param>
		/// <param name="Password">the password</param>
		public void Fujitsu_ChgBlockGroupPassword(CAENRFIDTag Tag, byte BlockGroupPtr, int NewPassword, int OldPassword, int Password)
		{
			try
			{
				MainReader.Fujitsu_ChgBlockGroupPassword(Name, Tag, BlockGroupPtr, NewPassword, OldPassword, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Write the tag with the burst write callback command
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="MemBank">the memory bank to be written</param>
		/// <param name="Address">start block address</param>
		/// <param name="Length">the block lenght</param>
		/// <param name="Data">the data</param>
		/// <returns>returns command callback value</returns>
		public byte Fujitsu_BurstWrite(CAENRFIDTag Tag, byte MemBank, short Address, byte Length, byte[] Data)
		{
			// Length is a byte here, so at most 255 can be requested.
			try
			{
				return MainReader.Fujitsu_BurstWrite(Name, Tag, MemBank, Address, Length, Data);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Write the tag with the burst write callback command
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="MemBank">the memory bank to be written</param>
		/// <param name="Address">start block address</param>
		/// <param name="Length">the block lenght</param>
		/// <param name="Data">the data</param>
		/// <param name="Password">the password</param>
		/// <returns>returns command callback value</returns>
		public byte Fujitsu_BurstWrite(CAENRFIDTag Tag, byte MemBank, short Address, byte Length, byte[] Data, int Password)
		{
			try
			{
				return MainReader.Fujitsu_BurstWrite(Name, Tag, MemBank, Address, Length, Data, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Write the tag with the burst erase callback command
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="MemBank">the memory bank to be erased</param>
		/// <param name="Address">start block address</param>
		/// <param name="Length">the block lenght</param>
		/// <returns>returns command callback value</returns>
		public byte Fujitsu_BurstErase(CAENRFIDTag Tag, byte MemBank, short Address, byte Length)
		{
			try
			{
				return MainReader.Fujitsu_BurstErase(Name, Tag, MemBank, Address, Length);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Write the tag with the burst erase callback command
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="MemBank">the memory bank to be erased</param>
		/// <param name="Address">start block address</param>
		/// <param name="Length">the block lenght</param>
		/// <param name="Password">the password</param>
		/// <returns>returns command callback value</returns>
		public byte Fujitsu_BurstErase(CAENRFIDTag Tag, byte MemBank, short Address, byte Length, int Password)
		{
			try
			{
				return MainReader.Fujitsu_BurstErase(Name, Tag, MemBank, Address, Length, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Get UID of the tag EM4325
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <returns>UID (0x00 + 8 byte serial number value = 9 bytes)</returns>
		public byte[] EM4325_GetUID(CAENRFIDTag Tag)
		{
			try
			{
				return MainReader.EM4325_GetUID(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Get UID of the tag EM4325 with password
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <returns>UID (0x00 + 8 byte serial number value = 9 bytes)</returns>
		public byte[] EM4325_GetUID(CAENRFIDTag Tag, int Password)
		{
			try
			{
				return MainReader.EM4325_GetUID(Name, Tag, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Get sensor definition (EM4325 tag needed sensor: Sensor-kit cable). If UIDEnable is true UID not empty
		/// </summary>
		///	<param name="Tag">The tag</param> 
		/// <param name="UIDEnable">Used with False value get sample without UID</param>
		/// <param name="UID">Sensor unique ID</param>
		/// <param name="NewSample">Set new sample</param>
		/// <param name="Sensor">Sensor definition most significant byte first</param>
		/// <param name="UTC">Timestamp with granularity 10 ms</param>
		public void EM4325_GetSensorData(CAENRFIDTag Tag, bool UIDEnable, ref byte[] UID, bool NewSample, ref byte[] Sensor, ref byte[] UTC)
		{
			try
			{
				// UID, Sensor and UTC are ref arguments that the reader call may replace. The
				// caller's arrays can come back different from the ones passed in.
				MainReader.EM4325_GetSensorData(Name, Tag, UIDEnable, ref UID, NewSample, ref Sensor, ref UTC);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Sent SPI frame with password to on-board slave module (Firmware version 1.22 required)
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <param name="SPIConfig">SPI configuration</param>
		/// <param name="SPICmd">SPI command</param>
		/// <param name="SlaveSPILength">Length of the SPI command</param>
		/// <returns></returns>
		public byte[] EM4325_SendSPI(CAENRFIDTag Tag, byte SPIConfig, byte[] SPICmd, int SlaveSPILength)
		{
			try
			{
				return MainReader.EM4325_SendSPI(Name, Tag, SPIConfig, SPICmd, SlaveSPILength);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Sent SPI frame with password to on-board slave module (Firmware version 1.22 required)
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <param name="SPIConfig">SPI configuration</param>
		/// <param name="SPICmd">SPI command</param>
		/// <param name="SlaveSPILength">Length of the SPI command</param>
		/// <returns></returns>
		public byte[] EM4325_SendSPI(CAENRFIDTag Tag, byte SPIConfig, byte[] SPICmd, int SlaveSPILength, int Password)
		{
			try
			{
				return MainReader.EM4325_SendSPI(Name, Tag, SPIConfig, SPICmd, SlaveSPILength, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Reset EM4325 sensor status (EMPTY_BATTERY, RESPONSE_FLAG, READ_FLAG, ERROR_FLAG, WARNING_FLAG3)
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <param name="Password">Needed to perform the operation</param>
		public void EM4325_ResetAlarms(CAENRFIDTag Tag, int Password)
		{
			try
			{
				MainReader.EM4325_ResetAlarms(Name, Tag, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Perform a broadcast command on the given device (ISO180006C)
		/// </summary>
		/// <param name="UTC">The UTC data</param> 
		public void ISO180006C_BroadcastSync(byte[] UTC)
		{
			try
			{
				// Sent without the source name, so it is not limited to this source's read points.
				MainReader.ISO180006C_BroadcastSync(UTC);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Initialize the SL900A sensor data collection parameters (only registered sensor)
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <param name="DelayTime">Specifies the necessary time before starting logging operation</param>
		/// <param name="ApplicationData">The sensor data to save into the application mem bank</param>
		public void SL900A_Initialize(CAENRFIDTag Tag, ushort DelayTime, ushort ApplicationData)
		{
			try
			{
				MainReader.IDS_SL900A_Initialize(Name, Tag, DelayTime, ApplicationData);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Set the logging mode of SL900A sensor (only registered sensor)
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <param name="LogMode">The mode pre-programmed sensor log operation 00000=single time/interval log, 00001=two time/interval log, 00010=time log</param>
		public void SL900A_SetLogMode(CAENRFIDTag Tag, uint LogMode)
		{
			try
			{
				MainReader.IDS_SL900A_SetLog(Name, Tag, LogMode);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Start the battery assisted data acquisition (only registered sensor, to be called after Initialize and SetLogMode)
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <param name="StartTime">Onset time of first log operation in UTC format</param>
		public void SL900A_StartLog(CAENRFIDTag Tag, uint StartTime)
		{
			try
			{
				// Per the docs, this must follow SL900A_Initialize and SL900A_SetLogMode on the
				// same tag.
				MainReader.IDS_SL900A_StartLog(Name, Tag, StartTime);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Stop Log operation (for complete the log operation and to save battery in the sensor)
		/// </summary>
		/// <param name="Tag">The tag</param>
		public void SL900A_EndLog(CAENRFIDTag Tag)
		{
			try
			{
				MainReader.IDS_SL900A_EndLog(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the state of the data log acquisition
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <param name="ShelfLife">True if it is time to replace the sensor because is over the maximum number of log operation</param>
		/// <returns></returns>
		public byte[] SL900A_GetLogState(CAENRFIDTag Tag, bool ShelfLife)
		{
			// The nine-byte initial array is replaced by the reader's reply or discarded when an
			// exception is thrown.
			byte[] LogState = new byte[9];
			try
			{
				LogState = MainReader.IDS_SL900A_GetLogState(Name, Tag, ShelfLife);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
			return LogState;
		}
		/// <summary>
		/// …Gets the internal and external (only registered sensor supported) sensors data.
		/// </summary>
		///	<param name="Tag">The tag</param>
		///	<param name="SensorType">Sensor to be measured</param>
		///	<returns></returns>
		public IDSTagData SL900A_GetSensorValue(CAENRFIDTag Tag, byte SensorType)
		{
			// A new result object is created on each call, so callers never share one.
			IDSTagData SensorValues = new IDSTagData();
			try
			{
				// The reply must hold at least two bytes. A shorter reply raises
				// IndexOutOfRangeException, which the catch below does not wrap.
				byte[] ret = MainReader.IDS_SL900A_GetSensorValue(Name, Tag, SensorType);
				{
					//ADERROR
					if ((ret[0] & 0x80) != 0)
						SensorValues.ADError = true;
					else
						SensorValues.ADError = false;
					//Rangelimit e Sensor value
					SensorValues.RangeLimit = (uint)(((ret[0] & 0x7F) >> 2) & 0x1F);
					// Bit 7 of byte 0 is the AD error flag, bits 2 to 6 are the range limit, and
					// bits 0 to 1 of byte 0 with all of byte 1 form a 10-bit value. Example: bytes
					// 0x86 and 0x10 give ADError = true, RangeLimit = 1 and SensorValue = 0x210 =
					// 528.
					SensorValues.SensorValue = ((uint)((ret[0] & 0x03) << 8) | ret[1]);
				}
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
			return SensorValues;
		}
		/// <summary>
		/// Sets the log limits (only Registered sensor)
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <param name="LogLimits">The limits configuration for the operation</param>
		public void SL900A_SetLogLimits(CAENRFIDTag Tag, byte[] LogLimits)
		{
			try
			{
				MainReader.IDS_SL900A_SetLogLimits(Name, Tag, LogLimits);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the measurement setup of the sensor (Registered Sensor)
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <returns></returns>
		public byte[] SL900A_GetMeasurementSetup(CAENRFIDTag Tag)
		{
			try
			{
				return MainReader.IDS_SL900A_GetMeasurementSetup(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the Calibration constant (Registered Sensor)
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <returns></returns>
		public byte[] SL900A_GetCalibrationData(CAENRFIDTag Tag)
		{
			try
			{
				return MainReader.IDS_SL900A_GetCalibrationData(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Opens a specified memory area of the sensor (to be called after Initialize and SetLogMode and before Log command)
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="PasswordLevel">1=Kill Cmd Passwordß;: 2=Log Control Cmd Password; 3=Data Read Password</param>
		/// <param name="Password">The password</param>
		public void SL900A_OpenArea(CAENRFIDTag Tag, byte PasswordLevel, int Password)
		{
			try
			{
				// Per the docs, PasswordLevel 1, 2 or 3 selects which password area is opened.
				MainReader.IDS_SL900A_OpenArea(Name, Tag, PasswordLevel, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Sets a specified password of the sensor (to be called after SetLogMode and before Log command)
		/// </summary>
		/// <param name="Tag">The sensor tag</param>
		/// <param name="PasswordLevel">1=Kill Cmd Passwordß;: 2=Log Control Cmd Password; 3=Data Read Password</param>
		/// <param name="Password">The new password to be set</param>
		public void SL900A_SetPassword(CAENRFIDTag Tag, byte PasswordLevel, int Password)
		{
			try
			{
				MainReader.IDS_SL900A_SetPassword(Name, Tag, PasswordLevel, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the sensor battery level
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <param name="BatteryTypeReCheck">Set to true to get r-check the battery type</param>
		/// <returns></returns>
		public byte[] SL900A_GetBatteryLevel(CAENRFIDTag Tag, bool BatteryTypeReCheck)
		{
			try
			{
				return MainReader.IDS_SL900A_GetBatteryLevel(Name, Tag, BatteryTypeReCheck);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		///  Get temperature value and timestamp from MAGNUS S3 (returns the sensor temperature value and timestamp).
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <returns></returns>
		public byte[] MAGNUSS3_ReadTemperature(CAENRFIDTag Tag)
		{
			try
			{
				return MainReader.RFMicron_MAGNUSS3_ReadTemperature(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		///  Get sensor data from MAGNUS S3.
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <returns></returns>
		public byte[] MAGNUSS3_ReadSensor(CAENRFIDTag Tag)
		{
			try
			{
				return MainReader.RFMicron_MAGNUSS3_ReadSensor(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Get tag data from MAGNUS S2 (returns the sensor information retrieved from tag memory banks).
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <returns></returns>
		public byte[] MAGNUSS2_ReadSensor(CAENRFIDTag Tag)
		{
			try
			{
				return MainReader.RFMicron_MAGNUSS2_ReadSensor(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the fingerprint of verificator
		/// </summary>
		/// <param name="Tag">the tag</param>
		/// <returns></returns>
		public ushort ORIDAO_Begin(CAENRFIDTag Tag)
		{
			try
			{
				return MainReader.Oridao_Begin(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets the fingerprint of verificator
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <param name="Password">the password</param>
		/// <returns></returns> 
		public ushort ORIDAO_Begin(CAENRFIDTag Tag, int Password)
		{
			try
			{
				return MainReader.Oridao_Begin(Name, Tag, Password);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Oridao operation
		/// </summary>
		/// <param name="Tag">The tag</param>
		/// <param name="handle">The oridao handle</param>
		/// <param name="WriteLengthBit">The write length bit</param>
		/// <param name="WriteData">The write buffer data</param>
		/// <param name="ReplyLengthBit">The reply data length bit</param>
		/// <returns></returns>
		public byte[] ORIDAO_Command(CAENRFIDTag Tag, ushort handle, ushort WriteLengthBit, byte[] WriteData, ushort ReplyLengthBit)
		{
			try
			{
				return MainReader.Oridao_Command(Name, Tag, handle, WriteLengthBit, WriteData, ReplyLengthBit);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Clear the oridao handle
		/// </summary>
		/// <param name="Tag">The tag</param>
		public void ORIDAO_End(CAENRFIDTag Tag)
		{
			try
			{
				MainReader.Oridao_End(Name, Tag);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Active charge function of the device
		/// </summary>
		/// <param name="ChargeType">Field to enable, wired or wireless</param>
		/// <param name="OnOff">On Off state</param>
		public void R1175OChargeDevice(CAENRFIDR1175OReaderConstants ChargeType, short OnOff)
		{
			try
			{
				// The charge type enum is cast to short, and the call does not use the source
				// name.
				MainReader.ChargeDeviceR1175OReader((short)ChargeType, OnOff);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Sets TID length in bytes
		/// </summary>
		/// <param name="Value">TID length in bytes</param>
		public void SetTIDLength(int Value)
		{
			try
			{
				// Id 13, paired with GetTIDLength, with the length given in bytes.
				MainReader.SetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_TID_LENGTH, Value);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}
		/// <summary>
		/// Gets TID length in bytes
		/// </summary>
		/// <returns></returns>
		public int GetTIDLength()
		{
			try
			{
				return MainReader.GetSourceConfiguration(Name, (int)CAENRFIDReader.Config.CONFIG_TID_LENGTH);
			}
			catch (CAENRFIDException e)
			{
				throw new CAENRFIDException(e.ToString());
			}
		}

		/// <summary>
		/// Static, so one empty subcommand object is shared by all sources and all calls that pass
		/// no subcommand.
		/// </summary>
		private static InventorySubCommand SubCommandNone = InventorySubCommand.buildNoneSubCommand();
		/// <summary>
		/// Zero means no inventory flag bits are set.
		/// </summary>
		private static ulong NoneInventoryFlag = 0;

		/// <summary>
		/// Specify the singulation mode of the inventory.
		/// </summary>
		public enum InventoryFlag : int
		{
			/// <summary>
			/// Read the device RSSI value during the inventory operation.
			/// This value is not returned after normal inventory operation but can be retrieved also after inventory with subCommand operation.
			/// </summary>
			RSSI = 1,
			/// <summary>
			/// Enable the device protocol framing during the inventory operation.
			/// </summary>
			FRAMED = 2,
			/// <summary>
			/// Digital Power Profile: it enables the normal sesion inventory drops off
			/// </summary>
			CONTINUOUS = 4,
			/// <summary>
			/// Enable the compact reply format during inventory operation.
			/// </summary>
			COMPACT = 8,
			/// <summary>
			/// Read always the TID of the Tag during inventory (if supported only).
			/// </summary>
			TID_READING = 16,
			/// <summary>
			/// Enable the singulation operation only if a given tag is read at start of inventory.
			/// The tag must to be determined using a normal inventory operation.
			/// </summary>
			EVENT_TRIGGER = 32,
			/// <summary>
			/// Enable the XPC_W1 reporting for those device that supports it.
			/// </summary>
			XPC = 64,
			/// <summary>
			/// Enable the PC reporting.
			/// </summary>
			PC = 256,
			/// <summary>
			/// Reply with phase value.
			/// </summary>
			PHASE = 8192,
			/// <summary>
			/// Reply with frequency value.
			/// </summary>
			FREQUENCY = 16384,
			/// <summary>
			/// The bit that tells the reader to use the subcommand argument. The subcommand
			/// overloads without a Flag argument send it alone.
			/// </summary>
			SUBCOMMAND = 65536,
			/// <summary>
			/// The value is 2^17. Values 128, 512 to 4096 and 32768 are not defined in this enum.
			/// </summary>
			TAG_FOCUS = 131072,
		};
	}
}
