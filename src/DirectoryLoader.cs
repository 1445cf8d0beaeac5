/*
 * Scans one folder, registering each recognised map file with the caller through delegates;
 * RequestStop, called from another thread, ends the scan before the next file.
 */
using System;
using System.Threading;

namespace JALTAVIK {
    class DirectoryLoader {
        private volatile bool _shouldStop;
        private string folder;
        private addInfoDel addInfo;
        private addFileDel addFile;
        private findIndexDel findInfoIndex;
        public Mutex listAccess;

        public DirectoryLoader(string folder, addInfoDel addInfo, addFileDel addFile, findIndexDel findInfoIndex) {
            this.folder = folder;
            this.addInfo = addInfo;
            this.addFile = addFile;
            this.findInfoIndex = findInfoIndex;
            listAccess = new Mutex();
            _shouldStop = false;
        }

        /// <summary>
        /// Files are processed in sorted path order, and those for which GeoMap.GetMapInfo returns
        /// null are skipped. The info string is added only when its lookup returns a negative
        /// index, then looked up again so addFile gets the stored index. Thread.Sleep(0) yields
        /// between files.
        /// </summary>
        public void Start() {
            MapInfo info;
            string[] files = System.IO.Directory.GetFiles(folder);
            Array.Sort(files);
            for (int i = 0; i < files.Length; i++) {
                if (_shouldStop) {
                    return;
                }
                info = GeoMap.GetMapInfo(files[i]);
                if (info != null) {
                    int index = findInfoIndex(info.ToString());
                    if (index < 0) {
                        addInfo(info.ToString());
                        index = findInfoIndex(info.ToString());
                    }
                    addFile(files[i], index);
                }
                    
                Thread.Sleep(0);
            }
        }

        public void RequestStop() {
            _shouldStop = true;
        }
    }
}
