/*
 * Provides an export manager whose export lifecycle callbacks all do nothing. It reports an empty
 * error message and always reports progress as 100, so it performs no export work of its own.
 */
using System;

using VideoOS.Platform.Client;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace FishEyeViewer.Client
{
    class FishEyeExportManager : ExportManager
    {
        public FishEyeExportManager(ExportParameters exportParameters)
            : base(exportParameters)
        {

        }

        public override void ExportCancelled()
        {

        }

        public override void ExportComplete()
        {

        }

        public override void ExportFailed()
        {

        }

        public override void ExportStarting()
        {

        }

        public override string LastErrorMessage
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// A constant 100 means any caller polling progress sees the export as finished from the
        /// first read.
        /// </summary>
        public override int Progress
        {
            get
            {
                return 100;
            }
        }
    }
}
