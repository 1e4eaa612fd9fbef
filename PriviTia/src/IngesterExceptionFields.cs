/*
 * Keeps the list of Media Center field names that the Ingester constructor passes to
 * MCCore.CopyMetadataUserExceptFields, persisted as an XML file. Factory loads that file if it
 * exists; otherwise it builds a default list and writes it out at once. Reading and writing both
 * use XmlSerializer with UTF-16 text, and loading throws on any element or attribute the class
 * does not define.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using prirenix.Utilities;

namespace PriviTia
{
    [Serializable]
    public class IngesterExceptionFields
    {
        #region Properties

        public List<string> UserExceptionFields { get; set; }

        public static FileInfo SaveFile
        {
            get
            {
                // The file sits in the parent of the working directory, not inside it.
                string saveLocation = Path.Combine(_workingDirectory.Info.Parent.FullName, "IngesterExceptionFields.xml");
                return new FileInfo(saveLocation);
            }
        }

        #endregion

        #region Fields

        private static WorkingDirectory _workingDirectory;

        #endregion

        #region Constructors

        static IngesterExceptionFields()
        {
            _workingDirectory = new WorkingDirectory();
            // The static constructor runs before any read of SaveFile, so every path is built with
            // this folder name in place.
            _workingDirectory.TopLevelWorkingFolderName = "prirenix";
        }

        /// <summary>
        /// Private, so code outside this class obtains instances through Factory.
        /// </summary>
        private IngesterExceptionFields() { }

        #endregion

        #region Public Methods

        public static IngesterExceptionFields Factory()
        {
            // The first use writes a file with the defaults, so later calls load and share the
            // same list; a file that fails to parse throws instead of falling back to the
            // defaults.
            if (File.Exists(SaveFile.FullName))
            {
                return IngesterExceptionFields.LoadSettingsFromFile();
            }
            else
            {
                IngesterExceptionFields fields = new IngesterExceptionFields();
                fields.UserExceptionFields = new List<string> { "Last Played (Editable)", "NeverCopyThisField" };
                SaveSettingsToFile(fields);
                return fields;
            }
        }

        public static void SaveSettingsToFile(IngesterExceptionFields exceptionFields)
        {
            SaveSettingsToFile(exceptionFields, SaveFile);
        }
        #endregion

        #region Private Methods


        private static void SaveSettingsToFile(IngesterExceptionFields exceptionFields, FileInfo file)
        {
            XmlSerializer efSerializer = new XmlSerializer(typeof(IngesterExceptionFields));
            // false overwrites any existing file; the Unicode encoding must match the one the
            // reader below uses.
            using (StreamWriter writer = new StreamWriter(file.FullName, false, Encoding.Unicode))
            {
                efSerializer.Serialize(writer, exceptionFields);
            }
        }

        private static IngesterExceptionFields LoadSettingsFromFile()
        {
            return LoadSettingsFromFile(SaveFile);
        }

        private static IngesterExceptionFields LoadSettingsFromFile(FileInfo file)
        {
            XmlSerializer efSerializer = new XmlSerializer(typeof(IngesterExceptionFields));
            // Both handlers throw, so an unknown element or attribute makes Deserialize fail
            // instead of being skipped.
            efSerializer.UnknownNode += new
            XmlNodeEventHandler(efSerializer_UnknownNode);
            efSerializer.UnknownAttribute += new
            XmlAttributeEventHandler(efSerializer_UnknownAttribute);

            IngesterExceptionFields output;
            using (StreamReader reader = new StreamReader(file.FullName, Encoding.Unicode))
            {
                output =
                (IngesterExceptionFields)efSerializer.Deserialize(reader);
            }
            return output;

        }
        #endregion

        #region Events

        private static void efSerializer_UnknownNode(object sender, XmlNodeEventArgs e)
        {
            throw new InvalidOperationException("Unknown Node Encountered: " + e.Name + " = " + e.Text);
        }

        private static void efSerializer_UnknownAttribute(object
        sender, XmlAttributeEventArgs e)
        {
            XmlAttribute attr = e.Attr;
            throw new InvalidOperationException("Unknown Attribute Encountered: " + attr.Name + " = " + attr.Value);
        }


        #endregion

    }
}
