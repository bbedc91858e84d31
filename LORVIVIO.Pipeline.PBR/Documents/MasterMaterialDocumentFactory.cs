/*
 * Builds master material document wrappers around Photoshop documents, choosing the wrapper class
 * from a document type stored as XML in the document's info instructions. Serialize writes that
 * XML, and Deserialize reads it back and stamps Standard on documents that have none. GetFromType
 * picks the wrapper for an existing document, while Create makes a new document with fixed 72 and
 * NewRGB arguments. FromPhotoshopDocument, Open and ConvertToType all go through Deserialize and
 * then GetFromType.
 */
using System;
using LORVIVIO.Interop.Adobe.Photoshop;
using System.Xml.Linq;

namespace LORVIVIO.Pipeline.PBR.Documents
{
    public static class MasterMaterialDocumentFactory
    {
        private static readonly String XML_ROOT = "Solvitra";
        private static readonly String XML_DOC_TYPE = "DocumentType";
        private static readonly String XML_VERSION = "Version";

        /// <summary>
        /// 
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private static MasterMaterialDocumentType Serialize(Document doc)
        {
            // Produces a Solvitra root with Version 2 and DocumentType Standard, replacing any
            // instructions the document already had; the type written is always Standard whatever
            // the document holds.
            String instructions = String.Format("<{0}>\n", XML_ROOT);
            instructions += String.Format("\t<{0}>{1}</{0}>\n", XML_VERSION, 2);
            instructions += String.Format("\t<{0}>{1}</{0}>\n", XML_DOC_TYPE, MasterMaterialDocumentType.Standard);
            instructions += String.Format("</{0}>\n", XML_ROOT);

            doc.Info.Instructions = instructions;

            return MasterMaterialDocumentType.Standard;
        }

        private static MasterMaterialDocumentType Deserialize(Document doc)
        {
            String instructions = doc.Info.Instructions;

            // An empty string marks an untyped document, which is stamped and treated as Standard.
            if (instructions != "")
            {
                XDocument xml = XDocument.Parse(instructions);
                // The element text must match an enum member name, e.g. Vegetation; unknown text
                // makes Enum.Parse throw, and a missing DocumentType element makes Element return
                // null so reading Value throws.
                return (MasterMaterialDocumentType)Enum.Parse(typeof(MasterMaterialDocumentType), xml.Root.Element(XML_DOC_TYPE).Value);
            }
            else
            {
                return Serialize(doc);
            }
        }

        private static IMasterMaterialDocument GetFromType(Document doc, MasterMaterialDocumentType type)
        {
            switch (type)
            {
                // None shares the Standard wrapper; existing documents are passed with false,
                // whereas Create passes true.
                case MasterMaterialDocumentType.None:
                    return new StandardMasterMaterialDocument(doc, false);
                case MasterMaterialDocumentType.Standard:
                    return new StandardMasterMaterialDocument(doc, false);
                case MasterMaterialDocumentType.Vegetation:
                    return new VegetationMasterMaterialDocument(doc, false);
                case MasterMaterialDocumentType.CharacterCloth:
                    return new CharacterClothMasterMaterialDocument(doc, false);
                case MasterMaterialDocumentType.CharacterSkin:
                    return new CharacterSkinMasterMaterialDocument(doc, false);
                case MasterMaterialDocumentType.GTAVLibertyCity:
                    return new GTAVLibertyCityMasterMaterialDocument(doc, false);
                // Values outside the listed members give null.
                default:
                    return null;
            }
        }

        /// <param name="type"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static IMasterMaterialDocument Create(MasterMaterialDocumentType type, int width, int height)
        {
            switch (type)
            {
                case MasterMaterialDocumentType.None:
                    // Every new document gets the same 72 and NewRGB arguments; only the wrapper
                    // class depends on type.
                    return new StandardMasterMaterialDocument(width, height, 72, NewDocumentMode.NewRGB, true);
                case MasterMaterialDocumentType.Standard:
                    return new StandardMasterMaterialDocument(width, height, 72, NewDocumentMode.NewRGB, true);
                case MasterMaterialDocumentType.Vegetation:
                    return new VegetationMasterMaterialDocument(width, height, 72, NewDocumentMode.NewRGB, true);
                case MasterMaterialDocumentType.CharacterCloth:
                    return new CharacterClothMasterMaterialDocument(width, height, 72, NewDocumentMode.NewRGB, true);
                case MasterMaterialDocumentType.CharacterSkin:
                    return new CharacterSkinMasterMaterialDocument(width, height, 72, NewDocumentMode.NewRGB, true);
                case MasterMaterialDocumentType.GTAVLibertyCity:
                    return new GTAVLibertyCityMasterMaterialDocument(width, height, 72, NewDocumentMode.NewRGB, true);
                default:
                    return null;
            }
        }

        public static IMasterMaterialDocument FromPhotoshopDocument(Document doc)
        {
            MasterMaterialDocumentType type = Deserialize(doc);
            return GetFromType(doc, type);
        }

        public static IMasterMaterialDocument ConvertToType(Document doc, MasterMaterialDocumentType toType)
        {
            IMasterMaterialDocument baseDoc = FromPhotoshopDocument(doc);
            // The old wrapper converts the Photoshop document, then the same document is wrapped
            // again as toType and the first wrapper is dropped.
            baseDoc.ConvertToType(toType);

            return GetFromType(doc, toType);
        }

        public static IMasterMaterialDocument Open(String filename)
        {
            // Opens the file through Photoshop.Application.Open and then follows the same path as
            // FromPhotoshopDocument.
            Document doc = Photoshop.Application.Open(filename);
            MasterMaterialDocumentType type = Deserialize(doc);

            return GetFromType(doc, type);
        }
    }
}
