/*
 * Describes an inventory sub-command: a memory-bank read, a write, or none. It is built only
 * through three static factories and has read-only fields. The constructor stores the read count
 * doubled, so WordsToRead and GetSubCommandLength report bytes for a read, while a write reports
 * its byte array's length. CAENRFIDTag casts its stored code to SubCommandType to report which
 * command ran.
 */
namespace com.renvolor.RFIDLibrary
{
    public class InventorySubCommand
    {
        /// <summary>
        /// Backed by short so a tag's stored code converts directly; codes other than 0, 150 and
        /// 151 give unnamed values.
        /// </summary>
        public enum SubCommandType : short
        {
            NONE = 0,
            G2READ = 150,
            G2WRITE = 151
        }

        private readonly SubCommandType commandType;
        private readonly CAENRFIDTag.MemBanks memoryBank;
        private readonly short memoryBankStartAddress;
        private readonly short wordsToRead;
        private readonly byte[] wordsToWrite;
        private readonly int accessPassword;

        /// <summary>
        /// Example: a read of 4 words returns 8. A NONE command has a null WordsToWrite, so this
        /// throws NullReferenceException for it.
        /// </summary>
        internal static short GetSubCommandLength(InventorySubCommand inventorySubCommand)
        {
            if (inventorySubCommand.CommandType == SubCommandType.G2READ)
            {
                return inventorySubCommand.WordsToRead;
            }
            return (short)inventorySubCommand.WordsToWrite.Length;

        }
        
        public static InventorySubCommand buildReadSubCommand(CAENRFIDTag.MemBanks memoryBank, int startAddress, int wordCount, int accessPassword)
        {
            return new InventorySubCommand(SubCommandType.G2READ, memoryBank, (short)startAddress, (short)wordCount, null, accessPassword);
        }

        /// <summary>
        /// The byte array is stored as given, not copied, and the read count is 0.
        /// </summary>
        public static InventorySubCommand buildWriteSubCommand(CAENRFIDTag.MemBanks memoryBank, int startAddress, byte[] wordToWrite, int accessPassword)
        {
            return new InventorySubCommand(SubCommandType.G2WRITE, memoryBank, (short)startAddress, 0, wordToWrite, accessPassword);
        }

        public static InventorySubCommand buildNoneSubCommand()
        {
            return new InventorySubCommand(SubCommandType.NONE, CAENRFIDTag.MemBanks.EPC, 0, 0, null, 0);
        }

        /// <summary>
        /// The int-to-short casts in the factories and the doubling keep only 16 bits in an
        /// unchecked context, so counts above 16383 words wrap.
        /// </summary>
        private InventorySubCommand(SubCommandType command, CAENRFIDTag.MemBanks memBank, short memBankStartAddress, short word2Read, byte[] word2Write, int password)
        {
            this.commandType = command;
            this.memoryBank = memBank;
            this.memoryBankStartAddress = memBankStartAddress;
            this.wordsToRead = (short)(word2Read * 2);
            this.wordsToWrite = word2Write;
            this.accessPassword = password;
        }
        public SubCommandType CommandType
        {
            get
            {
                return commandType;
            }
        }

        public CAENRFIDTag.MemBanks MemoryBank
        {
            get
            {
                return memoryBank;
            }
        }

        public short MemoryBankStartAddress
        {
            get
            {
                return memoryBankStartAddress;
            }
        }

        public short WordsToRead
        {
            get
            {
                return wordsToRead;
            }
        }

        public byte[] WordsToWrite
        {
            get
            {
                return wordsToWrite;
            }
        }

        public int AccessPassword
        {
            get
            {
                return accessPassword;
            }
        }
    }
}
