<?php
// Stand-in for the webhard server's usage page: POST ?id=file answers the total bytes of the
// files under that folder of the FTP store, as a plain number. The store's root is WEBHARD_ROOT.
$dir = getenv('WEBHARD_ROOT') . '/' . basename(isset($_GET['id']) ? $_GET['id'] : '');
$total = 0;
if (is_dir($dir)) {
    $files = new RecursiveIteratorIterator(new RecursiveDirectoryIterator($dir, FilesystemIterator::SKIP_DOTS));
    foreach ($files as $file) {
        $total += $file->getSize();
    }
}
echo $total;
