/*
 * Writes a dependency package to a file under the configured output path, gzip-compressed or as
 * indented XML according to Compress. The file is named from the project name, branch, version and
 * a UTC tick stamp.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using DependDB.BuildProcessor.Base;
using DependDB.BuildProcessor.Base.Senders;
using DependDB.Xml.Package;
using DependDB.Xml.Util;

namespace DependDB.BuildProcessor.Senders
{
	/// <summary>
	/// A <see cref="ISender"/> for writing results (<see cref="DependencyPackage"/>) out to disk.
	/// </summary>
	[Export(typeof(ISender))]
	[BuildProcessorPartMetadata("FileSender")]
	public class FileSender : Sender
	{
		[Parameter("outputPath")]
		public string OutputPath { get; set; }

		public override void SendResults(DependencyPackage xml)
		{
			string fileName = xml.Project.name + "_" + xml.Project.branch + "_" + xml.Project.version;

			string extension = (Compress ? ".xml.gz" : ".xml");

			// The UTC tick count separates repeated runs for the same project, branch and version,
			// giving names like Proj_main_1.0_<ticks>.xml.gz when Compress is set.
			string fullPath = Path.Combine(OutputPath, fileName + "_" + DateTime.Now.ToUniversalTime().Ticks + extension);

			// Creating the parent directory first lets OutputPath name a folder that does not
			// exist yet.
			DirectoryInfo directory = new FileInfo(fullPath).Directory;
			directory.Create();

			Out.Info(this, "Writing output file to " + fullPath);

			using (FileStream fileStream = new FileStream(fullPath, FileMode.Create))
			{
				if (Compress)
					xml.SerializeToFileWithCompression(fileStream);
				else
					xml.SerializeToStream(fileStream, new SerializationOptions{Indent=true});
			}
		}
	}
}
