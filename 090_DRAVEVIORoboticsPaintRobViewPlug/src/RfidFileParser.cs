/*
 * Imports an RFID log stream for one robot and system into the database. Each usable line becomes
 * an RfidEntry through RfidParser.ParseSN1. Entries newer than the stored raw data are appended to
 * the raw table. Each module article's entries are then walked in time order: a new tag is
 * inserted into RfId and replaces the module's last-seen row, while a repeat of the current tag
 * only moves LastSeen forward. Every helper opens its own RfidContext and saves at once, so the
 * steps do not share one transaction.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    public class RfidFileParser
    {
        public static void ReadFileAndInsertIntoDb(Stream fileStream, string robotSerialNumber, string systemName)
        {
            List<string> allLines = new List<string>();
            // Disposing the StreamReader also closes fileStream, so the caller cannot reuse the
            // stream afterwards.
            using (StreamReader reader = new StreamReader(fileStream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (!string.IsNullOrWhiteSpace(line))
                        allLines.Add(line);
                }
            }

            List<RfidEntry> dataInFile = new List<RfidEntry>();
            foreach (var line in allLines)
            {
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                // A line that starts with a letter, such as a text header row, is skipped. Data
                // lines must start with the date.
                if (char.IsLetter(line[0]))
                    continue;

                // Only the first two ';' fields (date and tag) are used. A line without ';' or
                // with a date DateTime.Parse rejects throws, which ends the import before anything
                // is saved.
                string[] values = line.Split(';');
                string date = values[0];
                DateTime timestamp = DateTime.Parse(date);
                string tag = values[1];

                var parsedTag = RfidParser.ParseSN1(tag);

                // ParseSN1 returns null for a tag with the wrong length or header, so that line is
                // dropped.
                if (parsedTag != null)
                {
                    parsedTag.Timestamp = timestamp;
                    parsedTag.RobotSerialNumber = robotSerialNumber;
                    parsedTag.SystemName = systemName;
                    dataInFile.Add(parsedTag);
                }
            }

            // A file with no valid tag writes nothing.
            if (dataInFile == null || dataInFile.Count == 0)
                return;

            //insert entries to raw table
            SaveFileToRawTable(dataInFile, robotSerialNumber, systemName);

            //group per moduleArticle
            var groups = dataInFile.GroupBy(x => x.ModuleArticle);
            foreach (var group in groups)
            {
                // The cutoff time takes the first value present from this list: the last-seen
                // row's LastSeen, then that row's Timestamp, then the newest stored RfId time, and
                // finally the group's first line in file order.
                RfidEntry firstEntry = group.FirstOrDefault();
                RfidEntry lastEntryOnRobot = FindLastEntryOnRobotOfThisModuleArticle(firstEntry);
                RfidEntryLastSeen lastSeen = FindLastSeen(firstEntry.RobotSerialNumber, systemName, firstEntry.ModuleArticle);
                
                var timeStamp = firstEntry.Timestamp;

                if (lastEntryOnRobot != null)
                    timeStamp = lastEntryOnRobot.Timestamp;

                if (lastSeen != null)
                {
                    timeStamp = lastSeen.Timestamp;
                    if (lastSeen.LastSeen.HasValue)
                        timeStamp = lastSeen.LastSeen.Value;
                }

                // The comparison keeps the entry at exactly the cutoff time. For the stored tag,
                // that entry only refreshes LastSeen and does not duplicate the row.
                var groupOrdered = group.OrderBy(x => x.Timestamp).ToList().Where(x => x.Timestamp >= timeStamp).ToList();

                foreach (var entry in groupOrdered)
                {
                    // Example: the stored newest tag is A at 08:00, and the file has A 09:00, B
                    // 09:30 and B 10:00. A sets LastSeen to 09:00. B 09:30 is inserted and becomes
                    // the last-seen row. B 10:00 then sets LastSeen to 10:00.
                    if (lastEntryOnRobot != null)
                    {
                        if(lastEntryOnRobot.RfidTag == entry.RfidTag)
                        {
                            UpdateLastEntry(entry);
                            continue;
                        }

                        // Lines older than the newest stored entry for this module are ignored.
                        if (lastEntryOnRobot.Timestamp > entry.Timestamp)
                            continue;
                    }
                    
                    CreateLastEntry(entry);

                    using(var context = RfidContext.GetContext())
                    {
                        context.RfId.Add(entry);
                        context.SaveChanges();
                    }

                    // Re-reading the stored newest entry makes later lines compare against the tag
                    // just inserted.
                    lastEntryOnRobot = FindLastEntryOnRobotOfThisModuleArticle(entry);
                }
            }
        }

        /// <summary>
        /// Example: the newest raw row is at 10:00 and the file holds 09:55, 10:00 and 10:05. Only
        /// 10:05 is added. The filter covers all module articles of this robot and system together.
        /// </summary>
        private static void SaveFileToRawTable(List<RfidEntry> dataInFile, string robotSerialNumber, string systemName)
        {
            RawEntry lastRawEntry = null;
            using (var context = RfidContext.GetContext())
            {
                lastRawEntry = context.RawData.Where(x => x.RobotSerialNumber == robotSerialNumber && x.SystemName == systemName)
                    .OrderByDescending(x=>x.Timestamp).FirstOrDefault();
            }

            var insertToRaw = dataInFile;
            if (lastRawEntry != null)
                insertToRaw = dataInFile.Where(x => x.Timestamp > lastRawEntry.Timestamp).ToList();

            using(var context = RfidContext.GetContext())
            {
                foreach (var item in insertToRaw)
                    context.RawData.Add(new RawEntry(item));

                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the matching row with the latest Timestamp, or null if there is none.
        /// </summary>
        private static RfidEntryLastSeen FindLastSeen(string robotSerialNumber, string systemName, byte moduleArticle)
        {
            using (var context = RfidContext.GetContext())
            {
                return context.LastRfIdEntry.Where(x => x.RobotSerialNumber == robotSerialNumber
                    && x.SystemName == systemName && x.ModuleArticle == moduleArticle)
                    .OrderByDescending(x=>x.Timestamp).FirstOrDefault();
            }
        }

        /// <summary>
        /// The new row and the removal of the first existing row for the same key are saved
        /// together. The returned row has LastSeen null.
        /// </summary>
        private static RfidEntryLastSeen CreateLastEntry(RfidEntry entry)
        {
            using (var context = RfidContext.GetContext())
            {
                var lastSeen = context.LastRfIdEntry.Where(x => x.RobotSerialNumber == entry.RobotSerialNumber
                && x.SystemName == entry.SystemName && x.ModuleArticle == entry.ModuleArticle).FirstOrDefault();
                var newEntry = new RfidEntryLastSeen(entry);
                context.LastRfIdEntry.Add(newEntry);
                if (lastSeen != null)
                    context.LastRfIdEntry.Remove(lastSeen);
                context.SaveChanges();
                return newEntry;
            }
        }

        /// <summary>
        /// LastSeen only moves forward. For example, a stored value of 10:00 is not changed by a
        /// 09:00 reading but becomes 11:00 on an 11:00 reading.
        /// </summary>
        private static void UpdateLastEntry(RfidEntry entry)
        {
            using (var context = RfidContext.GetContext())
            {
                var lastSeen = context.LastRfIdEntry.Where(x => x.RobotSerialNumber == entry.RobotSerialNumber
                && x.SystemName == entry.SystemName && x.ModuleArticle == entry.ModuleArticle).FirstOrDefault();
                if(lastSeen == null)
                    lastSeen = CreateLastEntry(entry);

                if (!lastSeen.LastSeen.HasValue || lastSeen.LastSeen < entry.Timestamp)
                {
                    lastSeen.LastSeen = entry.Timestamp;
                    context.SaveChanges();
                }
            }
        }
        
        /// <summary>
        /// Returns the newest stored RfId row for the entry's robot, system and module article, or
        /// null.
        /// </summary>
        private static RfidEntry FindLastEntryOnRobotOfThisModuleArticle(RfidEntry entry)
        {
            using (var context = RfidContext.GetContext())
            {
                return context.RfId.Where(x => x.RobotSerialNumber == entry.RobotSerialNumber 
                    && x.SystemName == entry.SystemName && x.ModuleArticle == entry.ModuleArticle)
                    .OrderByDescending(x => x.Timestamp).FirstOrDefault();
            }
        }
    }
}
