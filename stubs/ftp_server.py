#!/usr/bin/python3
"""Test FTP server: Debian's pyftpdlib on 127.0.0.1, one read-write user, serving one folder.

Stand-in for the Windows FTP servers the library talks to. Mono's FtpWebRequest sends SIZE without
switching to binary first; Windows servers answer it in either mode, pyftpdlib refuses it in ASCII
mode, so here SIZE answers in either mode. Everything else is pyftpdlib as shipped.

usage: ftp_server.py PORT FOLDER USER PASSWORD
"""
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        kept, self._current_type = self._current_type, 'i'
        try:
            return super().ftp_SIZE(path)
        finally:
            self._current_type = kept


def main():
    port, folder, user, password = sys.argv[1:5]
    authorizer = DummyAuthorizer()
    authorizer.add_user(user, password, folder, perm='elradfmwMT')
    Handler.authorizer = authorizer
    FTPServer(('127.0.0.1', int(port)), Handler).serve_forever()


if __name__ == '__main__':
    main()
