/*
 * Builds the fixed registry of document types and resolves a file name to one of them. The
 * constructor adds each type with a pipe-separated list of upper-case extensions in Target, an
 * icon and a handler agent; only the image type gets DocTypeImageAgent. FindByDocName takes the
 * text from the last dot, upper-cases it and returns the first type whose Target lists it. It
 * falls back to the generic entry at index 0 whenever there is no extension or no match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sage.DigitalArchive.Model
{
    public class DocTypes : System.ComponentModel.BindingList<DocType>
    {
        public DocTypes()
        {
            // The generic entry must stay first because FindByDocName returns Items[0] as its
            // fallback. Its Target holds no dot, so a dot-prefixed extension never matches it.
            Add(new DocType("*") { Description = "Genérico", Target = "*", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_generic });
            Add(new DocType("PDF") { Description = "Documento PDF", Target = ".PDF", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_acrobat });
            Add(new DocType("DOC") { Description = "Documento Word", Target = ".DOC|.DOCX", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_word });
            Add(new DocType("XLS") { Description = "Documento Excel", Target = ".XLS|.XLSX", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_excel });
            Add(new DocType("PPT") { Description = "Documento PowerPoint", Target = ".PPT|.PPTX", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_powerpoint });
            Add(new DocType("MDB") { Description = "Documento Access", Target = ".MDB", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_access2007 });
            Add(new DocType("MPP") { Description = "Documento Project", Target = ".MPP", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_project });
            Add(new DocType("VSD") { Description = "Documento Visio", Target = ".VSD", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_visio });
            Add(new DocType("RTF") { Description = "Texto (RTF)", Target = ".RTF", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_rtf });
            Add(new DocType("TXT") { Description = "Texto", Target = ".TXT", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_text });
            Add(new DocType("IMG") { Description = "Imagens", Target = ".BMP|.JPG|.GIF|.TIF|.TIFF|.PNG|.DIB|.PSD|.PSP", Agent = new DocTypeImageAgent(), Icon = Properties.Resources.icon_image });
            Add(new DocType("XML") { Description = "XML", Target = ".XML", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_xml });
            Add(new DocType("ZIP") { Description = "ZIP", Target = ".ZIP", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_zip });
            Add(new DocType("PS") { Description = "Ps", Target = ".PS", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_ps });
            Add(new DocType("SRC") { Description = "Source", Target = ".SRC", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_source });
            Add(new DocType("VID") { Description = "Video", Target = ".AVI|.WMV|.MOD|.MOV|.MP4|.MPEG|.MPG|.DIVX|.DV", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_video });
            Add(new DocType("AUD") { Description = "Audio", Target = ".MP3|.MPA|.WMA|.WAV|.AAC|.AU|.FLAC|.IFF|.M3U|.M4A|.M4B|.MID|.MIDI|.MOD|.RA", Agent = new DocTypeAgent(), Icon = Properties.Resources.icon_audio });
        }

        /// <summary>
        /// docName must not be null. Example: "report.final.docx" gives ".DOCX", which is found in
        /// ".DOC|.DOCX", so the DOC type is returned. "README" has no dot and gets the generic
        /// type.
        /// </summary>
        public DocType FindByDocName(string docName)
        {
            var dotIndex = docName.LastIndexOf(".");
            if (dotIndex < 0)
                return Items[0]; // The default document

            var targetName = docName.Substring(dotIndex).ToUpper();
            // Items of a BindingList created with no arguments is a List<DocType>, which allows
            // this cast. Matching is by whole extension and the first hit in insertion order wins,
            // so ".MOD", listed under both video and audio, resolves to VID.
            var result = ((List<DocType>)Items).Find(t => t.Target.ToUpper().Split('|').Contains(targetName));
            if (result == null)
                return Items[0]; // The default document

            return result;
        }
    }
}
