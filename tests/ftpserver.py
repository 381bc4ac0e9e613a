# The FTP server of the updater tests (UpdaterTests.cs): pyftpdlib on 127.0.0.1, one user, read-only.
# Usage: ftpserver.py PORT FOLDER USER PASSWORD. Mono's FtpWebRequest asks SIZE without switching to
# binary first, which pyftpdlib refuses in ASCII mode, so SIZE is answered as in binary mode.
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        self._current_type = 'i'
        return FTPHandler.ftp_SIZE(self, path)


port, folder, user, password = sys.argv[1:5]
Handler.authorizer = DummyAuthorizer()
Handler.authorizer.add_user(user, password, folder)
FTPServer(('127.0.0.1', int(port)), Handler).serve_forever()
