# Uninstalls a tracker from a server: its recorded signals stay, so nothing is removed.
