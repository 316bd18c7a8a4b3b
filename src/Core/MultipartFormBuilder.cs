/*
 * Builds a multipart form body as one byte array. Form fields come first, then file streams, each
 * part opened by a boundary line, and a closing boundary ends the body. The constructor builds the
 * three boundary byte arrays once, from StringTable text around the boundary string. Both writers
 * share isFirstPart, so only the first part of the body, whether a field or a file, gets the
 * opening boundary. isFirstPart is never reset, so a second call to Build on the same instance
 * starts with the next-part boundary instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using DMFramework.NetCore.Misc;

namespace Core
{
  internal class MultipartFormBuilder
  {
    private const string DefaultContentType = "application/octet-stream";
    private string boundary;
    private NameValueCollection formFields;
    private Dictionary<string, Stream> files;
    private byte[] nextBoundaryBytes;
    private byte[] firstBoundaryBytes;
    private byte[] closingBoundaryBytes;
    private bool isFirstPart;

    public MultipartFormBuilder(
      string boundary,
      NameValueCollection formFields,
      Dictionary<string, Stream> files)
    {
      isFirstPart = true;
      this.boundary = boundary;
      this.formFields = formFields;
      this.files = files;
      this.nextBoundaryBytes = Encoding.ASCII.GetBytes(StringTable.GetString(975) + boundary + StringTable.GetString(984));
      this.firstBoundaryBytes = Encoding.ASCII.GetBytes(StringTable.GetString(989) + boundary + StringTable.GetString(984));
      this.closingBoundaryBytes = Encoding.ASCII.GetBytes(StringTable.GetString(975) + boundary + StringTable.GetString(994));
    }

    public byte[] Build()
    {
      MemoryStream ms = new MemoryStream();
      if (this.formFields != null)
        this.WriteFormFields(ms);
      if (this.files != null)
        this.WriteFiles(ms);
      // If there are no fields and no files, the result holds only the closing boundary.
      ms.Write(this.closingBoundaryBytes, 0, this.closingBoundaryBytes.Length);
      return ms.ToArray();
    }

    private void WriteFormFields(Stream output)
    {
      string fieldFormat = StringTable.GetString(639);
      foreach (string key in this.formFields.Keys)
      {
        if (this.isFirstPart)
        {
          output.Write(this.firstBoundaryBytes, 0, this.firstBoundaryBytes.Length);
          this.isFirstPart = false;
        }
        else
          output.Write(this.nextBoundaryBytes, 0, this.nextBoundaryBytes.Length);
        // The field format gets the key as placeholder 0 and the value as placeholder 1. A null
        // provider means the current culture is used. The text is encoded as UTF-8, while the
        // boundaries are ASCII.
        string field = string.Format((IFormatProvider) null, fieldFormat, new object[2]
        {
          key,
          this.formFields[key]
        });
        byte[] bytes = Encoding.UTF8.GetBytes(field);
        output.Write(bytes, 0, bytes.Length);
      }
    }

    private void WriteFiles(Stream output)
    {
      string fileHeaderFormat = StringTable.GetString(738);
      foreach (KeyValuePair<string, Stream> keyValuePair in this.files)
      {
        if (this.isFirstPart)
        {
          output.Write(this.firstBoundaryBytes, 0, this.firstBoundaryBytes.Length);
          this.isFirstPart = false;
        }
        else
          output.Write(this.nextBoundaryBytes, 0, this.nextBoundaryBytes.Length);
        // Placeholder 0 always gets an empty string, placeholder 1 the dictionary key, and
        // placeholder 2 a fixed table string. Nothing taken from the stream itself goes into the
        // header.
        string fileHeader = string.Format((IFormatProvider) null, fileHeaderFormat, new object[3]
        {
          string.Empty,
          keyValuePair.Key,
          StringTable.GetString(926)
        });
        byte[] bytes = Encoding.UTF8.GetBytes(fileHeader);
        output.Write(bytes, 0, bytes.Length);
        // Each stream must be seekable. An empty stream adds a part with an empty body.
        // Rewinds first, so a stream that was already read is still sent from its start.
        keyValuePair.Value.Seek(0, SeekOrigin.Begin);
        // Reads to the end of the stream, however few bytes each Read gives back.
        byte[] content = StreamUtils.StreamToByteArray(keyValuePair.Value, false);
        output.Write(content, 0, content.Length);
      }
    }
  }
}
