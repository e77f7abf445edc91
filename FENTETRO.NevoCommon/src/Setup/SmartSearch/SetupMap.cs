/*
 * Holds a table of code sets, each a string with one waveform char per mnemonic, and runs a
 * step-by-step search that narrows it to the set a device responds to. After ResetSearch, a caller
 * alternates GetNextTest, which names a code set and mnemonic to try, with ReportTestResult, until
 * SearchStatus reaches Failed or above. Failed tests walk forward to sets with untried waveforms;
 * the first success fixes a confirmed prefix, after which only compatible sets are kept and tests
 * jump to where they still differ. LoadFromData and SaveToData share one binary layout, and
 * ValidateSetupMap replays the search against every set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.NevoCommon.Setup.SmartSearch
{
    /// <summary>
    /// The setup map is a database of device codes and arrays of available functions (key codes).  The mapping 
    /// works like a truth table where each mnemonic represends a command that was turned into an IR wavform.
    /// The mapped functions string represents the set of all functions and if they are available on a given
    /// code set.  
    /// </summary>
    public class SetupMap
    {
        public const byte DefaultFormatVersion = 0;
        /// <summary>
        /// A limit of 0 in MaxTotalTests, MaxMatchTests or MaxAssumedCorrect turns that check off
        /// in CheckForMaxTests.
        /// </summary>
        public const int NoTestLimit = 0;
        /// <summary>
        /// Marks a code set with no waveform for a mnemonic; compatibility checks can treat it as a
        /// wildcard, and IsUntested never lets it be offered as a test.
        /// </summary>
        public const char NoMappedFunction = '~';
        public const char PlusChar = '+';
        /// <summary>
        /// Stored mnemonics may hold this char where PlusChar belongs; GetNextTest turns it back
        /// before handing a mnemonic out.
        /// </summary>
        public const char PlusCharReplacement = '@';
        public const int InvalidIndex = -1;

        /// <summary>
        /// Zero, so by default no limit applies; the limit setters fall back to these on negative
        /// input.
        /// </summary>
        private const int DefMaxTotalTests = 0;
        private const int DefMaxMatchTests = 0;
        private const int DefMaxAssumedCorrect = 0;

        public static readonly Char[] FunctionListDelimiter = new Char[] { ','};

        /// <summary>
        /// ValidateOutron applies at most one of these pairs per mnemonic: the first, in
        /// enumeration order, whose key the mnemonic contains.
        /// </summary>
        static readonly Dictionary<string, string> OutronCharReplacements = new Dictionary<string, string>()
                        { 
                            { "@", "+" }, // Instead of plus char, we use alt-code to put out 2B
                            { "&", "<" }, // Some lineup of keys may use this as the OUTRON was able to go through the old parsing
                            { "!", ">" }  // Some may use this as OUTRON is a valid code and support this character is overlooked 
                        };

        #region Private Variables

        /// <summary>
        /// _mnemonics, _codeSetIds and _mappedFunctions are parallel: _mappedFunctions[i][m] is the
        /// waveform char of set _codeSetIds[i] for mnemonic _mnemonics[m], so every function string
        /// must be at least MnemonicCount long. Equal chars at one position are treated as the same
        /// waveform.
        /// </summary>
        private List<string> _mnemonics;
        private List<string> _codeSetIds;
        private List<string> _mappedFunctions;
        private CodeSearchStatus _curSearchStatus;
        /// <summary>
        /// Position of the last accepted or assumed-unmapped test; BestMatchCodeSet and
        /// ReportTestResult report the set at _curCodeIndex.
        /// </summary>
        private int _curCodeIndex;
        private int _curMnemonicIndex;
        /// <summary>
        /// Position GetNextTest hands out next; the search methods move these to choose the
        /// following test.
        /// </summary>
        private int _testCodeIndex;
        private int _testMnemonicIndex;
        private byte _formatVersion;
        /// <summary>
        /// Counts every reported test and only the successful ones; compared with MaxTotalTests and
        /// MaxMatchTests.
        /// </summary>
        private int _totalTests;
        private int _matchTests;
        private int _maxTotalTests = DefMaxTotalTests;
        private int _maxMatchTests = DefMaxMatchTests;
        private int _maxAssumedCorrect = DefMaxAssumedCorrect;
        /// <summary>
        /// True while the first tests go to the primary set chosen by ResetSearch; the first
        /// failure clears it and restarts the scan at index 0.
        /// </summary>
        private bool _inPrimaryCodeSetTest;
        private long _totalTestsTillMatch = 0; // Sums the number of tests to get a match
        private long _countTestsTillMatch = 0; // Sums the number count of test that happens to get a match
        private int _maxTestsTillMatch = 0; // The maximum test count for the match search
        private TextWriter _verifyLog;
        /// <summary>
        /// Indices of sets that agree with _curTested; empty until the first success or an
        /// assumed-unmapped mnemonic.
        /// </summary>
        private List<int> _compatibleCodes = new List<int>();
        /// <summary>
        /// Waveform chars already offered for the mnemonic under test, so one waveform is not sent
        /// twice; cleared whenever a test is accepted or a mnemonic assumed unmapped.
        /// </summary>
        private List<char> _testedWaveforms = new List<char>();
        /// <summary>
        /// Waveform chars confirmed so far, one per mnemonic from index 0; its length is
        /// CandidateFunctionsConfirmed.
        /// </summary>
        private string _curTested = "";

        #endregion


        /// <summary>
        /// Leaves the lists null; LoadFromData or ConfigureMap must run before any member that
        /// reads them.
        /// </summary>
        public SetupMap()
        {
        }

        /// <summary>
        /// Creates null slots for mnemonicCount mnemonics and codeSetCount sets, to be filled by
        /// index.
        /// </summary>
        public SetupMap(int mnemonicCount, int codeSetCount)
        {
            this.ConfigureMap(mnemonicCount, codeSetCount);
        }

        #region Properties
        public string BestMatchCodeSet
        {
            get
            {
                string setId = null;
                // Null until a test has succeeded; the >= comparison relies on Candidate and every
                // later status ordering after Searching.
                if (this.SearchStatus >= CodeSearchStatus.Candidate)
                {
                    setId = this.CodeSetIds[this._curCodeIndex];
                }
                return setId;
            }
        }
        /// <summary>
        /// Outside the primary test, a running search counts the sets from _testCodeIndex to the
        /// end, the ones the forward scan can still reach: 10 sets with _testCodeIndex 3 give 7.
        /// Once a candidate exists it is the size of the compatible list.
        /// </summary>
        public int CandidateCodesCount
        {
            get
            {
                int count = 0;
                switch (this.SearchStatus)
                {
                    case CodeSearchStatus.Idle:
                        count = this.CodeSetCount;
                        break;

                    case CodeSearchStatus.Searching:
                        if (this._inPrimaryCodeSetTest)
                        {
                            count = this.CodeSetCount;
                        }
                        else
                        {
                            if (this._testCodeIndex < this.PrimaryCodeSetIndex)
                            {
                                count = this.CodeSetCount - this._testCodeIndex;
                            }
                            else
                            {
                                count = this.CodeSetCount - this._testCodeIndex;
                            }
                        }
                        break;

                    case CodeSearchStatus.Candidate:
                        count = this._compatibleCodes.Count;
                        break;

                    case CodeSearchStatus.Failed:
                    case CodeSearchStatus.FailedMaxTests:
                        count = 0;
                        break;

                    case CodeSearchStatus.BestMatch:
                    case CodeSearchStatus.BestMatchMaxTests:
                        count = this._compatibleCodes.Count;
                        break;

                    case CodeSearchStatus.PerfectMatch:
                        count = this._compatibleCodes.Count;
                        break;
                }
                return count;
            }
        }
        /// <summary>
        /// Counts mnemonics confirmed from index 0, including ones assumed unmapped.
        /// </summary>
        public int CandidateFunctionsConfirmed
        {
            get
            {
                return this._curTested.Length;
            }
        }

        internal int CompatibleCodeSetsCount
        {
            get
            {
                return this._compatibleCodes.Count;
            }
        }

        public int CodeSetCount   
        {
            get
            {
                return this._codeSetIds.Count;
            }
        }
        /// <summary>
        /// Returns the live list, so changes made through it alter the map directly.
        /// </summary>
        public List<string> CodeSetIds
        {
            get
            {
                return this._codeSetIds;
            }
        }
        /// <summary>
        /// LoadFromData uses this to keep only sets whose ID starts with a listed char, so it must
        /// be set before loading; null or empty removes the filter.
        /// </summary>
        public string DedicatedDeviceType
        {
            get
            {
                return _dedicatedDeviceType;
            }
            set
            {
                if (!string.IsNullOrEmpty(value) && (value.Length >= 1))
                {
                    _dedicatedDeviceType = value;
                }
                else
                {
                    _dedicatedDeviceType = string.Empty;
                }
            }
        }
        public byte FormatVersion
        {
            get
            {
                return this._formatVersion;
            }
            set
            {
                this._formatVersion = value;
            }
        }
        public int MatchTestsCount
        {
            get
            {
                return _matchTests;
            }
            private set
            {
                _matchTests = value;
            }
        }
        /// <summary>
        /// Stops a candidate search once this many mnemonics are confirmed (_curMnemonicIndex + 1);
        /// negative input becomes 0, meaning no limit.
        /// </summary>
        public int MaxAssumedCorrect
        {
            get
            {
                return this._maxAssumedCorrect;
            }
            set
            {
                if (value >= 0)
                {
                    this._maxAssumedCorrect = value;
                }
                else
                {
                    this._maxAssumedCorrect = DefMaxAssumedCorrect;
                }
            }
        }
        /// <summary>
        /// Caps successful tests; negative input becomes 0, meaning no limit.
        /// </summary>
        public int MaxMatchTests
        {
            get
            {
                return this._maxMatchTests;
            }
            set
            {
                if (value >= 0)
                {
                    this._maxMatchTests = value;
                }
                else
                {
                    this._maxMatchTests = DefMaxMatchTests;
                }
            }
        }
        /// <summary>
        /// Caps all reported tests; negative input becomes 0, meaning no limit.
        /// </summary>
        public int MaxTotalTests
        {
            get
            {
                return this._maxTotalTests;
            }
            set
            {
                if (value >= 0)
                {
                    this._maxTotalTests = value;
                }
                else
                {
                    this._maxTotalTests = DefMaxTotalTests;
                }
            }
        }
        public int MnemonicCount
        {
            get
            {
                return this._mnemonics.Count;
            }
        }
        public List<string> Mnemonics
        {
            get
            {
                return this._mnemonics;
            }
        }
        public List<string> MappedFunctions
        {
            get
            {
                return this._mappedFunctions;
            }
        }
        /// <summary>
        /// InvalidIndex means no primary; LoadFromData and SetPrimaryMnemonic re-resolve it by ID
        /// after the list changes.
        /// </summary>
        public int PrimaryCodeSetIndex
        {
            get
            {
                return this._primaryCodeSetIndex;
            }
            protected set
            {
                this._primaryCodeSetIndex = value;
            }
        }
        public CodeSearchStatus SearchStatus
        {
            get
            {
                return this._curSearchStatus;
            }
            internal set
            {
                this._curSearchStatus = value;
            }
        }
        public int TotalTestsCount
        {
            get
            {
                return _totalTests;
            }
            private set
            {
                _totalTests = value;
            }
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Rewrites a loaded mnemonic using OutronCharReplacements; null or empty input is returned
        /// unchanged.
        /// </summary>
        private string ValidateOutron(string outron)
        {
            string outronReplaced = outron;
            if (!string.IsNullOrEmpty(outron))
            {
                foreach (KeyValuePair<string, string> rep in OutronCharReplacements)
                {
                    if (outron.Contains(rep.Key))
                    {
                        // String.Replace swaps every occurrence of this one key, so "A@B@" becomes
                        // "A+B+".
                        outronReplaced = outron.Replace(rep.Key, rep.Value);
                        Debug.WriteLine("Outron is converted: " + outron + " ==> " + outronReplaced);
                        // Replace only first found.
                        break;
                    }
                }
            }
            return outronReplaced;
        }

        /// <summary>
        /// The optional errorCount, missingCount and extraCount parameters can be used to 
        /// get extended compatibility information.
        /// </summary>
        public static bool AreSequencesCompatible(string a, string b, bool fullyCompatible, out int errorCount, out int missingCount, out int extraCount)
        {
            bool compatible = true;

            errorCount = 0;
            missingCount = 0;
            extraCount = 0;

            int commonLength = a.Length;
            if (b.Length < commonLength) commonLength = b.Length;
            for (int i = 0; i < commonLength; i++)
            {
                if (a[i] != b[i])
                {
                    bool ignoreChar = false;
                    if (a[i] == NoMappedFunction)
                    {
                        missingCount++;
                        ignoreChar = true;
                    }
                    else if (b[i] == NoMappedFunction)
                    {
                        extraCount++;
                        ignoreChar = true;
                    }
                    else
                    {
                        errorCount++;
                        compatible = false;
                    }

                    // Runs after the counters are updated, so every difference is tallied; unlike
                    // the short overload this loop never stops early.
                    if (fullyCompatible || ignoreChar == false)
                    {
                        compatible = false;
                    }
                }
            }
            return compatible;
        }

        /// <summary>
        /// Same rule without counts: the shorter string is swapped into a so indexing b stays in
        /// range, and the first incompatible position ends the loop.
        /// </summary>
        public static bool AreSequencesCompatible(string a, string b, bool fullyCompatible)
        {
            bool compatible = true;
            if (a.Length > b.Length)
            {
                string temp = a;
                a = b;
                b = temp;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    if (fullyCompatible || (a[i] != NoMappedFunction && b[i] != NoMappedFunction))
                    {
                        compatible = false;
                        break;
                    }
                }
            }
            return compatible;
        }

        /// <summary>
        /// Gives InvalidIndex for null or an unknown mnemonic, since List.IndexOf returns -1.
        /// </summary>
        public int GetMnemonicIndex(string mnemonic)
        {
            int index = InvalidIndex;
            if (mnemonic != null)
            {
                index = this.Mnemonics.IndexOf(mnemonic);
            }
            return index;
        }

        /// <summary>
        /// Number of waveforms already offered for the current mnemonic;
        /// GetTotalItterationsForCurentMnemonic gives the matching total.
        /// </summary>
        public int GetCurrentItterationForMnemonic()
        {
            return this._testedWaveforms.Count();
        }

        /// <summary>
        /// Hands out the test at _testCodeIndex and _testMnemonicIndex and records its waveform as
        /// tried; it never advances, only ReportTestResult moves to the next test. The first call
        /// turns Idle into Searching.
        /// </summary>
        public CodeSearchStatus GetNextTest(out string codeSetId, out string mnemonic)
        {
            if (this.SearchStatus == CodeSearchStatus.Idle)
            {
                this.SearchStatus = CodeSearchStatus.Searching;
            }

            codeSetId = this.CodeSetIds[this._testCodeIndex];
            mnemonic = this.Mnemonics[this._testMnemonicIndex];

            // The stored mnemonic holds PlusCharReplacement in place of PlusChar
            mnemonic = mnemonic.Replace(PlusCharReplacement, PlusChar);

            // Recording the char lets FindNextCandidateCode and FindNextDifference skip other sets
            // that would send the same waveform for this mnemonic.
            char waveform = this.MappedFunctions[this._testCodeIndex][this._testMnemonicIndex];
            this.AddTestedWaveform(waveform);

            return this.SearchStatus;
        }

        #endregion


        /// <summary>
        /// Reads the layout SaveToData writes: a format byte, an Int32 count and that many
        /// length-prefixed UTF-8 mnemonics, an Int32 count of code set ID and function string
        /// pairs, then an Int32 primary index. Truncated or malformed data throws from the reader
        /// instead of returning false; LoadFromFile catches it.
        /// </summary>
        public bool LoadFromData(byte[] theData)
        {
            bool returnValue = true;

            using (MemoryStream ms = new MemoryStream(theData))
            {
                using (BinaryReader reader = new BinaryReader(ms, Encoding.UTF8))
                {
                    //Not used at this point
                    reader.ReadByte();
                    int totalMnemonicCount = reader.ReadInt32();
                    List<string> originalMnemonics = new List<string>();
                    for (int i = 0; i < totalMnemonicCount; ++i)
                    {
                        string mnemonic = reader.ReadString();
                        // Mnemonics are normalised by ValidateOutron as they are read, so
                        // SaveToData later writes the converted form.
                        originalMnemonics.Add(ValidateOutron(mnemonic));
                    }

                    int totalCodeSetCount = reader.ReadInt32();

                    List<string> origCodeSetIds = new List<string>();
                    List<string> allCodeSetIds = new List<string>();
                    List<string> origMappedFunctions = new List<string>();

                    int realCodeSetCount = 0;

                    List<string> exceptedDeviceList = new List<string>();
                    // Builds the device filter: a single char is used as is, longer text is split
                    // on commas and spaces, so "T, C" gives T and C.
                    if (!string.IsNullOrEmpty(this._dedicatedDeviceType))
                    {
                        if (this._dedicatedDeviceType.Length == 1)
                        {
                            exceptedDeviceList.Add(this._dedicatedDeviceType);
                        }
                        else
                        {
                            string[] arraylist = this._dedicatedDeviceType.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            if (arraylist != null)
                            {
                                exceptedDeviceList.AddRange(arraylist);
                            }
                        }
                    }

                    // Every pair must be read even when filtered out, to keep the reader aligned
                    // for the primary index that follows; allCodeSetIds keeps the unfiltered order
                    // so that index can be resolved.
                    for (int i = 0; i < totalCodeSetCount; ++i)
                    {
                        string codeSetId = reader.ReadString();
                        string functionString = reader.ReadString();
                        allCodeSetIds.Add(codeSetId);

                        bool includeCodeSet = true;

                        if (exceptedDeviceList.Count > 0)
                        {
                            // A set is kept when the first char of its ID equals a filter entry;
                            // with no filter every set is kept.
                            if (!exceptedDeviceList.Contains(new string(codeSetId[0], 1)))
                            {
                                Debug.WriteLine(" Excluding Id: " + codeSetId);
                                includeCodeSet = false;
                            }
                        }

                        if (includeCodeSet)
                        {
                            realCodeSetCount++;
                            origCodeSetIds.Add(codeSetId);
                            origMappedFunctions.Add(functionString);
                        }
                    }

                    // Sizes the lists to the kept sets only, replacing any previous map.
                    this.ConfigureMap(totalMnemonicCount, realCodeSetCount);

                    for (int i = 0; i < totalMnemonicCount; ++i)
                    {
                        this.Mnemonics[i] = originalMnemonics[i];
                    }

                    int indexTarget = 0; // To support less number of code sets than supported
                    // Copies the kept sets into the new lists in file order; indexTarget ends at
                    // realCodeSetCount.
                    for (int i = 0; i < totalCodeSetCount; ++i)
                    {
                        if (i < origCodeSetIds.Count)
                        {
                            this.CodeSetIds[indexTarget] = origCodeSetIds[i];
                            this.MappedFunctions[indexTarget] = origMappedFunctions[i];
                            indexTarget++;
                        }
                    }

                    int originalPrimaryIndex = reader.ReadInt32();
                    // The stored index refers to the unfiltered list, so it is mapped through its
                    // ID: with IDs A1, B1, A2 and filter A, stored 2 becomes 1 and stored 1
                    // becomes -1 because B1 was dropped. Out-of-range values are kept as read.
                    this.PrimaryCodeSetIndex = (originalPrimaryIndex >= 0 && originalPrimaryIndex < allCodeSetIds.Count) ? this.CodeSetIds.IndexOf(allCodeSetIds[originalPrimaryIndex]) : originalPrimaryIndex;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Counts distinct mapped waveforms at the test mnemonic, over the compatible sets once any
        /// exist, otherwise over all sets, leaving out '~'. Example: chars A, B, A, ~ give 2.
        /// </summary>
        public int GetTotalItterationsForCurentMnemonic()
        {
            List<char> subGroupFunctions = new List<char>();
            if (this._compatibleCodes.Count == 0)
            {
                subGroupFunctions = this._mappedFunctions.Select(f => f[this._testMnemonicIndex]).Distinct().ToList();
                subGroupFunctions.Remove(NoMappedFunction);
            }
            else
            {
                for (int i = 0; i < this._compatibleCodes.Count; ++i)
                {
                    char function = this._mappedFunctions[this._compatibleCodes[i]][this._testMnemonicIndex];
                    if (function != NoMappedFunction && !subGroupFunctions.Contains(function))
                    {
                        subGroupFunctions.Add(function);
                    }
                }
            }

            return subGroupFunctions.Count();
        }

        // Try not to use this anymore.  Too many things are reading and writing and parsing is expensive.
        public bool LoadFromFile(string filename)
        {
            bool returnValue = true;
            try
            {
                byte[] theData = File.ReadAllBytes(filename);
                returnValue = LoadFromData(theData);
            }
            catch (Exception ex)
            {
                returnValue = false;
                Debug.WriteLine("EX: " + ex.ToString());
            }
            return returnValue;
        }

        private int _primaryCodeSetIndex = InvalidIndex;
        private int _minTestsTillMatch = int.MaxValue;
        private string _deviceTypes;
        /// <summary>
        /// The DedicatedDeviceType setter keeps this non-null.
        /// </summary>
        private string _dedicatedDeviceType = string.Empty;
        private string _brand;
        public string Brand 
        { 
            get 
            { 
                return _brand; 
            } 
            set
            {
                _brand = value;
            }
        }

        /// <summary>
        /// Advances the search from the outcome of the last GetNextTest and returns the new status.
        /// bestCodeSetId is the set at _curCodeIndex whatever the status, so after Failed it does
        /// not name a match. Limits are checked last, so on the same call a limit can turn
        /// Searching or Candidate into a MaxTests status.
        /// </summary>
        public CodeSearchStatus ReportTestResult(bool worked, out string bestCodeSetId)
        {
            this.TotalTestsCount++;
            if (worked)
            {
                // True while still Searching, so FindCompatibleCodes then demands an exact prefix
                // match and a '~' where a waveform was confirmed disqualifies a set; later
                // successes tolerate '~'.
                bool assumeUnmapped = false;
                if (SearchStatus == CodeSearchStatus.Searching)
                    assumeUnmapped = true;

                this.MatchTestsCount++;
                this.AcceptTestAsBestCandidate();
                this.FindCompatibleCodes(assumeUnmapped);
                // With several compatible sets, SearchCompatibleForDifferences moves
                // _testMnemonicIndex to the next mnemonic where they disagree, and _testCodeIndex
                // stays on the accepted set, so that set is tried there next; one set, or no
                // disagreement, ends as PerfectMatch.
                if (this.CompatibleCodeSetsCount > 1)
                {
                    if (!this.SearchCompatibleForDifferences(false))
                    {
                        this.SearchStatus = CodeSearchStatus.PerfectMatch;
                    }
                }
                else
                {
                    this.SearchStatus = CodeSearchStatus.PerfectMatch;
                }
            }
            else // test failed
            {
                // A failure while searching moves on to the next set with an untried waveform for
                // this mnemonic; a failure while refining a candidate tries another compatible
                // set's waveform at the differing mnemonic.
                if (this.SearchStatus == CodeSearchStatus.Searching)
                {
                    // Setting -1 makes the forward scan in FindNextCandidateCode start at index 0.
                    if (_inPrimaryCodeSetTest)
                    {
                        _inPrimaryCodeSetTest = false;
                        _testCodeIndex = InvalidIndex;
                    }
                    if (!this.FindNextCandidateCode())
                    {
                        this.SearchStatus = CodeSearchStatus.Failed;
                    }
                }
                else // search Status is Candidate and we are doing optimization search
                {
                    // FindNextDifference returns false when neither another waveform nor an
                    // unmapped assumption can continue, so the current candidate stands as
                    // BestMatch.
                    if (!this.FindNextDifference())
                    {
                        this.SearchStatus = CodeSearchStatus.BestMatch;
                    }
                }
            }

            bestCodeSetId = this.CodeSetIds[this._curCodeIndex];

            this.CheckForMaxTests();

            return SearchStatus;
        }

        /// <summary>
        /// Must run before the first GetNextTest: clears counters, compatible list, confirmed
        /// prefix and tried waveforms, and aims the first test at mnemonic 0 of set 0, or of the
        /// primary set when one is set, is nonzero and has a waveform for mnemonic 0. A primary of
        /// 0 needs no special start because the scan begins there.
        /// </summary>
        public void ResetSearch()
        {
            try
            {
                this._curCodeIndex = 0;
                this._curMnemonicIndex = 0;
                this._testCodeIndex = 0;
                this._testMnemonicIndex = 0;
                this.ClearCompatibleCodes();
                this._curTested = "";
                this.ClearTestedWaveforms();
                this.TotalTestsCount = 0;
                this.MatchTestsCount = 0;

                if (this.PrimaryCodeSetIndex != InvalidIndex && this.PrimaryCodeSetIndex != 0)
                {
                    if (this.MappedFunctions[this.PrimaryCodeSetIndex][0] != NoMappedFunction)
                    {
                        this._testCodeIndex = this.PrimaryCodeSetIndex;
                        this._inPrimaryCodeSetTest = true;
                    }
                    else
                    {
                        Debug.WriteLine("Ignoring primary code set due to lack of mapped function");
                    }
                }
                else
                {
                    this._inPrimaryCodeSetTest = false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the primary index; SearchStatus is set after the try,
                // so it becomes Idle either way.
                Debug.DebugWriteLine(ex.ToString() + "PrimaryCodeSetIndex: " + this.PrimaryCodeSetIndex); 
            }
            this.SearchStatus = CodeSearchStatus.Idle;


        }

        /// <summary>
        /// Writes the layout LoadFromData reads, FormatVersion first; BinaryWriter prefixes each
        /// string with its length. Flush runs before ToArray so every buffered byte is in the
        /// stream.
        /// </summary>
        public byte[] SaveToData()
        {
            byte[] returnValue = null;
            MemoryStream ms = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(ms, Encoding.UTF8))
            {
                writer.Write(this._formatVersion);

                // Write Mnemonics List
                writer.Write(this.MnemonicCount);
                foreach (string mnemonic in this.Mnemonics)
                {
                    writer.Write(mnemonic);
                }

                // Write CodeSetIds list and MappedFunctions list
                writer.Write(this.CodeSetCount);
                for (int i = 0; i < this.CodeSetCount; ++i)
                {
                    writer.Write(this.CodeSetIds[i]);
                    writer.Write(this.MappedFunctions[i]);
                }

                // Written as it stands, so InvalidIndex round-trips as -1.
                writer.Write(this.PrimaryCodeSetIndex);

                // Finialize and return copy to caller
                writer.Flush();
                returnValue = ms.ToArray();
            }
            return returnValue;
        }

        // Try not to use this anymore.  Too many things are reading and writing and parsing is expensive.
        public bool SaveToFile(string filename)
        {
            // Serialisation runs outside the try; only write errors are logged and returned as
            // false.
            bool returnValue = true;

            byte[] theData = this.SaveToData();
            try
            {
                File.WriteAllBytes(filename, theData);
            }
            catch (Exception ex)
            {
                returnValue = false;
                Debug.WriteLine("EX: " + ex.ToString());
            }
            return returnValue;
        }

        public int SetPrimaryCodeSet(string codeSetID)
        {
            // Unknown IDs give InvalidIndex, which also clears any earlier primary.
            this.PrimaryCodeSetIndex = this.CodeSetIds.IndexOf(codeSetID);
            return this.PrimaryCodeSetIndex;
        }

        /// <summary>
        /// NOTE:  THIS METHOD DOES NOT PROPERLY HANDLE CODE SETS WITH MNEMONICS THAT ARE MAPPED WITH 
        ///        'NO FUNCTION' THIS IS BAD IF THE MNEMONIC IS NOT ON THE KEY LIST IN THE XML.  The safest
        ///        way to handle this is to require all mnemonics in the mapped functions to be available on
        ///        the keys list.  However, this is not the minimum behavior needed for an acceptable fix.
        /// </summary>
        /// <param name="mnemonic">Mnemonic to to promote to primary location</param>
        /// <returns>Whether or not the mnemonic was found in order to promote.  If false, nothing promoted.</returns>
        public bool SetPrimaryMnemonic(string mnemonic)
        {
            bool returnValue = false;

            // Map remote function to index, return if not found.
            int index = this.GetMnemonicIndex(mnemonic);
            if (index != InvalidIndex)
            {
                returnValue = true;
                Debug.WriteLine("Remapping mnemonic " + mnemonic + " to primary.");
                // Index 0 is already first, so nothing moves.
                if (index != 0)
                {
                    // Save ID of primary code set. This will force a swap if primary code set is swapped.
                    // Remember this is a ref to the existing string, so we don't have to store the whole string again.
                    // This ref to the string is no longer good after we swap, so we have the ID.
                    string primaryCodeSetId = null;
                    if (this.PrimaryCodeSetIndex != InvalidIndex)
                    {
                        primaryCodeSetId = this.CodeSetIds[this.PrimaryCodeSetIndex];
                    }

                    // Maintain relative order of other mnemonics by inserting new one at 0 and removing existing one from the list.
                    this.Mnemonics.RemoveAt(index);
                    this.Mnemonics.Insert(0, mnemonic);

                    // Update mapped functions to respect new order of mnemonics.
                    for (int i = 0; i < this.CodeSetCount; ++i)
                    {
                        // Moves the promoted mnemonic's char to the front and keeps the rest in
                        // order: with index 2, "xyz" becomes "zxy".
                        StringBuilder sb = new StringBuilder(MnemonicCount);
                        sb.Append(this.MappedFunctions[i][index]);
                        sb.Append(this.MappedFunctions[i].Substring(0, index));
                        if (index + 1 < this.MnemonicCount)
                        {
                            sb.Append(this.MappedFunctions[i].Substring(index + 1));
                        }
                        this.MappedFunctions[i] = sb.ToString();
                    }

                    // Make new temp list of pairs
                    List<KeyValuePair<string, string>> temp = new List<KeyValuePair<string, string>>();
                    for(int i=0; i < this.CodeSetCount; ++i)
                    {
                        temp.Add(new KeyValuePair<string, string>(this.CodeSetIds[i], this.MappedFunctions[i]));
                    }

                    // Ordinal sort on the function strings makes sets that share leading waveforms
                    // adjacent in the order the forward scan visits them; IDs travel with their
                    // strings as pairs.
                    temp.Sort(delegate(KeyValuePair<string, string> x, KeyValuePair<string, string> y)
                        {
                            return String.CompareOrdinal(x.Value, y.Value);
                        });

                    for (int i = 0; i < this.CodeSetCount; ++i)
                    {
                        this.CodeSetIds[i] = temp[i].Key;
                        this.MappedFunctions[i] = temp[i].Value;
                    }

                    // Sorting moved the primary set, so its index is found again by ID.
                    if (primaryCodeSetId != null)
                    {
                        this.PrimaryCodeSetIndex = this.CodeSetIds.IndexOf(primaryCodeSetId);
                    }
                }
                else
                {
                    Debug.WriteLine("No remapping needed.");
                }
            }
            else
            {
                Debug.WriteLine("Can't remap mnemonic " + mnemonic + " because it isn't in the setup map.");
            }

            Debug.WriteLine("");

            return returnValue;
        }

        public void ValidateSetupMap(out int perfectMatches, out int compatibleMatches, out int incompatibleMatches, out int failureCount,
            out int maxTerminateMatch, out int maxTerminateFail, out string errorLog)
        {
            // Same as the overload below without a log writer; output still goes to Debug.
            ValidateSetupMap(null, out perfectMatches, out compatibleMatches, out incompatibleMatches, out failureCount, out maxTerminateMatch, out maxTerminateFail, out errorLog);
        }

        /// <summary>
        /// Replays the search once per set, treating that set as the device: a test succeeds when
        /// the target's waveform for the mnemonic equals the tested set's. Each run counts as
        /// perfect (the target itself), compatible, incompatible or failed; runs stopped by a limit
        /// also count in maxTerminateMatch or maxTerminateFail, and errorLog lists incompatible
        /// matches not stopped by a limit. ResetSearch runs for each target, so any search in
        /// progress is lost.
        /// </summary>
        public void ValidateSetupMap(TextWriter writer, out int perfectMatches, out int compatibleMatches, out int incompatibleMatches, out int failureCount,
            out int maxTerminateMatch, out int maxTerminateFail, out string errorLog)
        {
            StringBuilder sbMessages = new StringBuilder();
            perfectMatches = 0;
            compatibleMatches = 0;
            incompatibleMatches = 0;
            failureCount = 0;
            maxTerminateMatch = 0;
            maxTerminateFail = 0;


            Log(writer, "\nValidating Setup Map...");
            if (this.PrimaryCodeSetIndex != -1)
            {
                Log(writer, string.Format("Primary Code Set - [{0}] : {1}", this.PrimaryCodeSetIndex, this.CodeSetIds[this.PrimaryCodeSetIndex]));
            }
            Log(writer, "Total # of Codes = " + this.CodeSetCount +
                        ", Total # of Functions = " + this._mnemonics.Count);

            for (int i = 0; i < this.CodeSetCount; i++)
            {
                string targetCodeSetId = this.CodeSetIds[i];
                Log(writer, "\n\nTesting setup of " + targetCodeSetId);
                CodeSearchStatus status = CodeSearchStatus.Idle;
                string encodedCodeSetId;
                string mnemonic;
                string finalCodeSetId = null;
                this.ResetSearch();

                int itterations = 0;
                // Loops while the status is below Failed; this and the check below rely on Idle,
                // Searching and Candidate ordering before Failed, and every success status from
                // BestMatch up.
                while (status < CodeSearchStatus.Failed)
                {
                    itterations++;
                    status = this.GetNextTest(out encodedCodeSetId, out mnemonic);
                    int itrCodeSet = this.CodeSetIds.IndexOf(encodedCodeSetId);
                    int itrMnemonic = this.Mnemonics.IndexOf(mnemonic);

                    Log(writer, "\t" + string.Format("{0,2}  ", itterations) + encodedCodeSetId + ":"
                                + itrCodeSet + " , " + mnemonic + ":" + itrMnemonic
                                + " - CC = " + this.CandidateCodesCount + " , CF = " + this.CandidateFunctionsConfirmed);

                    // This is the only thing that programmatically tells match or fail
                    // Normally a human would act based on the status flags of the return value
                    bool result = (this.MappedFunctions[i][itrMnemonic] == this.MappedFunctions[itrCodeSet][itrMnemonic]);
                    Log(writer, " --- [Test] " + this.MappedFunctions[itrCodeSet][itrMnemonic]
                                + " , [Target] " + this.MappedFunctions[i][itrMnemonic] + " = " + result);

                    status = this.ReportTestResult(result, out finalCodeSetId);
                } // while
                Log(writer, "CC = " + this.CandidateCodesCount + " , CF = " + this.CandidateFunctionsConfirmed);

                Log(writer, "\t{" + status + "} Best Match Code Set ID = " + finalCodeSetId);
                if (status >= CodeSearchStatus.BestMatch)
                {
                    if (finalCodeSetId == targetCodeSetId)
                    {
                        perfectMatches++;
                        Log(writer, "\tSUCCESS: Perfect Match");
                    }
                    else
                    {
                        string targetFunctionString = this.MappedFunctions[i];
                        int finalCodeSetIndex = this.CodeSetIds.IndexOf(finalCodeSetId);
                        string matchedFunctionString = this.MappedFunctions[finalCodeSetIndex];

                        // With fullyCompatible false, another set counts as compatible when it
                        // differs from the target only where one of them has '~'.
                        if (SetupMap.AreSequencesCompatible(targetFunctionString, matchedFunctionString, false))
                        {
                            compatibleMatches++;
                            Log(writer, "\tSUCCESS: Compatible");
                        }
                        else
                        {
                            incompatibleMatches++;
                            Log(writer, "\tSUCCESS: ***Incompatible***");
                            if (status != CodeSearchStatus.BestMatchMaxTests)
                            {
                                sbMessages.AppendLine("Incompatible Match of " + finalCodeSetId + " for " + targetCodeSetId);
                            }
                        }
                    }
                    if (status == CodeSearchStatus.BestMatchMaxTests)
                    {
                        maxTerminateMatch++;
                    }
                }
                else
                {
                    failureCount++;
                    Log(writer, "\tFAILURE: Mismatch");
                    if (status == CodeSearchStatus.FailedMaxTests)
                    {
                        maxTerminateFail++;
                    }
                }

            } // for each target codeset i

            errorLog = sbMessages.ToString();
        }

        #region ProperInDevelopment methods

        /// <summary>
        /// Records a success: confirms the tested set's chars from mnemonic 0 through the tested
        /// one, makes that position current and clears the tried waveforms. Example: set "ABCD"
        /// accepted at mnemonic 1 gives _curTested "AB".
        /// </summary>
        internal void AcceptTestAsBestCandidate()
        {
            if (SearchStatus == CodeSearchStatus.Searching)
            {
                SearchStatus = CodeSearchStatus.Candidate;
            }
            this._curTested = this.MappedFunctions[this._testCodeIndex].Substring(0, this._testMnemonicIndex + 1);
            this._curCodeIndex = this._testCodeIndex;
            this._curMnemonicIndex = this._testMnemonicIndex;
            this.ClearTestedWaveforms();
        }

        internal void AddCompatibleCode(int codeIndex)
        {
            this._compatibleCodes.Add(codeIndex);
        }

        internal void AddTestedWaveform(char waveform)
        {
            this._testedWaveforms.Add(waveform);
        }

        /// <summary>
        /// Treats the mnemonic under test as absent on the device by ending _curTested with '~'.
        /// While Searching nothing is confirmed yet, so the prefix is all '~' (mnemonic 2 gives
        /// "~~~") and the position resets to set 0; otherwise the prefix comes from the set
        /// SearchCompatibleForUnmapped just chose.
        /// </summary>
        internal void AssumeMnemonicNotMapped()
        {
            if (this.SearchStatus == CodeSearchStatus.Searching)
            {
                this._curTested = new string(NoMappedFunction, this._testMnemonicIndex + 1);
                this._testCodeIndex = 0;
            }
            else
            {
                this._curTested = this.MappedFunctions[this._testCodeIndex].Substring(0, this._testMnemonicIndex);
                _curTested += NoMappedFunction;
            }
            this._curCodeIndex = this._testCodeIndex;
            this._curMnemonicIndex = this._testMnemonicIndex;
            this.ClearTestedWaveforms();
        }

        /// <summary>
        /// Applies the three limits only while the search is still running (status below Failed); a
        /// reached limit turns Searching into FailedMaxTests and Candidate into BestMatchMaxTests.
        /// Example: MaxAssumedCorrect 3 stops a candidate once _curMnemonicIndex reaches 2.
        /// </summary>
        internal bool CheckForMaxTests()
        {
            bool maxTestsReached = false;

            if (this.SearchStatus < CodeSearchStatus.Failed)
            {
                // TotalTestsCount will help us determine the maximum amount of total itterations
                if (this.MaxTotalTests != NoTestLimit && this.TotalTestsCount >= this.MaxTotalTests)
                {
                    maxTestsReached = true;
                }
                // But also we want to allow a certain number of actual best match tests
                if (this.MaxMatchTests != NoTestLimit && this.MatchTestsCount >= this.MaxMatchTests)
                {
                    maxTestsReached = true;
                }
                // Number of Best Matches indicates the number of Mnemonics that we will assume correct before ending the search
                if (this.MaxAssumedCorrect != NoTestLimit && this.SearchStatus >= CodeSearchStatus.Candidate)
                {
                    if ((this._curMnemonicIndex + 1) >= this.MaxAssumedCorrect)
                    {
                        maxTestsReached = true;
                    }
                }

                if (maxTestsReached)
                {
                    if (this.SearchStatus == CodeSearchStatus.Searching)
                    {
                        this.SearchStatus = CodeSearchStatus.FailedMaxTests;
                    }
                    else if (this.SearchStatus == CodeSearchStatus.Candidate)
                    {
                        this.SearchStatus = CodeSearchStatus.BestMatchMaxTests;
                    }
                }
            }
            return maxTestsReached;
        }

        internal void ClearCompatibleCodes()
        {
            this._compatibleCodes.Clear();
        }

        internal void ClearTestedWaveforms()
        {
            this._testedWaveforms.Clear();
        }

        /// <summary>
        /// Replaces all three lists with null-filled ones of the given sizes so callers can assign
        /// by index; search state is left as it was, so ResetSearch is needed before searching.
        /// </summary>
        internal void ConfigureMap(int mnemonicCount, int codeSetCount)
        {
            this._mnemonics = new List<string>(mnemonicCount);
            for (int i = 0; i < mnemonicCount; i++)
            {
                this._mnemonics.Add(null);
            }

            this._codeSetIds = new List<string>(codeSetCount);

            for (int i = 0; i < codeSetCount; i++)
            {
                this._codeSetIds.Add(null);
            }

            this._mappedFunctions = new List<string>(codeSetCount);

            for (int i = 0; i < codeSetCount; i++)
            {
                this._mappedFunctions.Add(null);
            }
        }

        /// <summary>
        /// The first call scans every set and keeps those whose prefix of _curTested.Length is
        /// compatible with it; while the list is non-empty, later calls only narrow it through
        /// UpdateCompatibleCodes, so a removed set returns only after the list is cleared or
        /// empties.
        /// </summary>
        internal void FindCompatibleCodes(bool fullyCompatible)
        {
            if (this.CompatibleCodeSetsCount == 0)
            {
                for (int i = 0; i < this.CodeSetCount; i++)
                {
                    string function = this.MappedFunctions[i].Substring(0, this._curTested.Length);
                    if (SetupMap.AreSequencesCompatible(this._curTested, function, fullyCompatible))
                    {
                        this.AddCompatibleCode(i);
                    }
                }
            }
            else
            {
                UpdateCompatibleCodes(fullyCompatible);
            }
        }

        /// <summary>
        /// Moves _testCodeIndex forward to the next set whose waveform for the test mnemonic is
        /// mapped and untried. When none remains but some set has '~' there, the mnemonic is
        /// assumed unmapped, sets whose prefix is all '~' become compatible, and the test moves to
        /// the next mnemonic one of them maps; false means nothing is left to test.
        /// </summary>
        internal bool FindNextCandidateCode()
        {
            bool foundNext = false;
            for (int index = this._testCodeIndex + 1; index < this.CodeSetCount; ++index)
            {
                char waveform = this.MappedFunctions[index][this._testMnemonicIndex];
                if (this.IsUntested(waveform))
                {
                    this._testCodeIndex = index;
                    foundNext = true;
                    break;
                }
            }
            if (!foundNext && this.SearchAllForUnmapped())
            {
                this.AssumeMnemonicNotMapped();
                this.FindCompatibleCodes(true);
                if (this.SearchCompatibleForMapped())
                {
                    foundNext = true;
                }
            }
            return foundNext;
        }

        /// <summary>
        /// Candidate-phase counterpart: looks only through compatible sets, in list order, for an
        /// untried waveform at the test mnemonic; failing that, it assumes the mnemonic unmapped if
        /// a compatible set has '~' there, narrows the list with '~' tolerated, and moves to the
        /// next mnemonic a compatible set maps.
        /// </summary>
        internal bool FindNextDifference()
        {
            bool foundNext = false;
            foreach (int index in this.GetCompatibleCodeSetIndexes())
            {
                char waveform = this.MappedFunctions[index][this._testMnemonicIndex];
                if (this.IsUntested(waveform))
                {
                    this._testCodeIndex = index;
                    foundNext = true;
                    break;
                }
            }
            if (!foundNext && this.SearchCompatibleForUnmapped())
            {
                this.AssumeMnemonicNotMapped();
                this.FindCompatibleCodes(false);

                if (SearchCompatibleForMapped())
                {
                    foundNext = true;
                }
            }
            return foundNext;
        }

        /// <summary>
        /// Yields straight from the live list rather than a copy.
        /// </summary>
        internal IEnumerable<int> GetCompatibleCodeSetIndexes()
        {
            foreach (int index in this._compatibleCodes)
            {
                yield return index;
            }
        }

        /// <summary>
        /// An unmapped position is never untested, so '~' is never offered as a test.
        /// </summary>
        internal bool IsUntested(char waveform)
        {
            bool returnValue;
            if (waveform != NoMappedFunction)
            {
                returnValue = !_testedWaveforms.Contains(waveform);
            }
            else
            {
                returnValue = false;       // Waveforms that are not mapped are not considered untested.
            }
            return returnValue;
        }

        /// <summary>
        /// Always also writes to Debug, so validation output appears even when writer is null.
        /// </summary>
        internal void Log(TextWriter writer, string text)
        {
            if (writer != null)
            {
                writer.WriteLine(text);
            }
            Debug.WriteLine(text);
        }

        internal bool RemoveCompatibleCode(int codeIndex)
        {
            return this._compatibleCodes.Remove(codeIndex);
        }

        /// <summary>
        /// Points _testCodeIndex at the first set with '~' at the test mnemonic; in the Searching
        /// path AssumeMnemonicNotMapped then resets that index to 0.
        /// </summary>
        internal bool SearchAllForUnmapped()
        {
            bool searchResult = false;
            for (int index = 0; index < this.CodeSetCount; ++index)
            {
                if (this.MappedFunctions[index][this._testMnemonicIndex] == NoMappedFunction)
                {
                    searchResult = true;
                    this._testCodeIndex = index;
                    break;
                }
            }
            return searchResult;
        }

        /// <summary>
        /// Finds the first mnemonic after the current one where some compatible set disagrees with
        /// the current set, ignoring '~'. The window starts at _curMnemonicIndex + 1 and grows by
        /// one each pass; shorter windows already agreed, so the disagreement is at its last char.
        /// Example: current "ABCDE", other "ABCDF", _curMnemonicIndex 2: "D" agrees, "DE" against
        /// "DF" differs, so _testMnemonicIndex becomes 4.
        /// </summary>
        internal bool SearchCompatibleForDifferences(bool anyDifference)
        {
            bool differenceFound = false;
            int startRange;
            int extent;
            // With anyDifference the whole string is compared in one pass and a disagreement
            // reports the last position.
            if (anyDifference) { startRange = 0; extent = this.MnemonicCount; }
            else { startRange = this._curMnemonicIndex + 1; extent = 1; }
            while (((startRange + extent) <= this.MnemonicCount) && !differenceFound)
            {
                string target = this.MappedFunctions[this._curCodeIndex].Substring(startRange, extent);
                foreach (int index in this.GetCompatibleCodeSetIndexes())
                {
                    string other = this.MappedFunctions[index].Substring(startRange, extent);
                    if (!SetupMap.AreSequencesCompatible(target, other, false))
                    {
                        differenceFound = true;
                        this._testMnemonicIndex = startRange + extent - 1;
                        break;
                    }
                }
                extent++; // idea is to keep testing larger amounts of the string to reduce # of tests
            }
            return differenceFound;
        }

        /// <summary>
        /// At the first mnemonic after the current one where any compatible set, in list order, has
        /// a waveform, makes that set and mnemonic both current and next to test; false when every
        /// later position is '~' in all compatible sets.
        /// </summary>
        internal bool SearchCompatibleForMapped()
        {
            bool testFound = false;
            for (int index = this._curMnemonicIndex + 1; index < this.MnemonicCount; ++index)
            {
                foreach (int codeID in this.GetCompatibleCodeSetIndexes())
                {
                    if (this.MappedFunctions[codeID][index] != NoMappedFunction)
                    {
                        this._curCodeIndex = codeID;
                        this._curMnemonicIndex = index;
                        this._testCodeIndex = this._curCodeIndex;
                        this._testMnemonicIndex = this._curMnemonicIndex;
                        testFound = true;
                        break;
                    }
                }
                if (testFound)
                    break; // break from for
            }
            return testFound;
        }

        /// <summary>
        /// Compatible-set version of SearchAllForUnmapped: points _testCodeIndex at the first
        /// compatible set with '~' at the test mnemonic.
        /// </summary>
        internal bool SearchCompatibleForUnmapped()
        {
            bool searchResult = false;
            foreach (int index in this.GetCompatibleCodeSetIndexes())
            {
                if (this.MappedFunctions[index][this._testMnemonicIndex] == NoMappedFunction)
                {
                    this._testCodeIndex = index;
                    searchResult = true;
                    break;
                }
            }
            return searchResult;
        }

        /// <summary>
        /// Removals are collected first and applied afterwards because a List cannot change while
        /// GetCompatibleCodeSetIndexes enumerates it.
        /// </summary>
        internal void UpdateCompatibleCodes(bool fullyCompatible)
        {
            List<int> removeIndices = new List<int>();
            foreach (int index in this.GetCompatibleCodeSetIndexes())
            {
                string function = this.MappedFunctions[index].Substring(0, this._curTested.Length);
                if (!SetupMap.AreSequencesCompatible(this._curTested, function, fullyCompatible))
                {
                    // We need to remove incompatibleCodes
                    removeIndices.Add(index);
                }
            }
            foreach (int index in removeIndices)
            {
                this.RemoveCompatibleCode(index);
            }
        }

        #endregion
    }
}
