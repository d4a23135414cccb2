"""Stand-in for the two web sites and the network to them: an HTTP proxy on 127.0.0.1.

Usage: python3 sites.py PORT [HOST[=STATUS] ...]
The program reaches it through http_proxy. Each host named answers every request with its status
(200 where none is given); any other host gets no answer, as an unreachable site does.
"""
import http.server
import sys
import urllib.parse

PORT = int(sys.argv[1])
SITES = {}
for name in sys.argv[2:]:
    host, _, status = name.partition("=")
    SITES[host] = int(status or 200)


class Handler(http.server.BaseHTTPRequestHandler):
    def answer(self):
        host = urllib.parse.urlsplit(self.path).hostname
        if host not in SITES:
            self.close_connection = True
            return
        self.send_response(SITES[host])
        self.send_header("Content-Length", "0")
        self.end_headers()

    do_GET = do_HEAD = answer


http.server.ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
