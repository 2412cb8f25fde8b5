# Stand-in for the module's FTP store: Debian's pyftpdlib serving the folder given, read-only, on
# 127.0.0.1:2121 to the user that ModuleConstants names, with its empty password (pyftpdlib's own
# command line refuses an empty password). Run it with /usr/bin/python3.
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

authorizer = DummyAuthorizer()
authorizer.add_user("Gartefen_Battle_Time", "", sys.argv[1], perm="elr")
FTPHandler.authorizer = authorizer
FTPServer(("127.0.0.1", 2121), FTPHandler).serve_forever()
